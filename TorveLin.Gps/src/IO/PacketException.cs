using System;

namespace TorveLin.IO
{
    /// <summary>
    /// A packet could not be understood. Packet holds the packet at fault, if any.
    /// </summary>
    public class PacketException : Exception
    {
        private Packet pPacket;

        public PacketException()
        {
        }

        public PacketException(Packet packet, string message)
            : base(message)
        {
            pPacket = packet;
        }

        public PacketException(Packet packet, string message, Exception innerException)
            : base(message, innerException)
        {
            pPacket = packet;
        }

        public Packet Packet
        {
            get { return pPacket; }
        }
    }
}
