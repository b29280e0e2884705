using System;

namespace TorveLin.IO
{
    /// <summary>
    /// A unit of data exchanged with a device, such as one NMEA sentence.
    /// </summary>
    public abstract class Packet
    {
        /// <summary>
        /// The packet as the device sends it.
        /// </summary>
        public abstract byte[] GetBytes();
    }
}
