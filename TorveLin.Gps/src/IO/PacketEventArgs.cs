/*
 * Carries one packet to event handlers, returning the reference given to the constructor.
 */
using System;

namespace TorveLin.IO
{
    public class PacketEventArgs : EventArgs
    {
        private Packet oPacket;

        public PacketEventArgs(Packet packet)
        {
            oPacket = packet;
        }

        public Packet Packet
        {
            get { return oPacket; }
        }
    }
}
