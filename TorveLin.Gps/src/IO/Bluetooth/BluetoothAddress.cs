using System;
using System.Globalization;
using System.Text;

namespace TorveLin.IO.Bluetooth
{
    /// <summary>
    /// The six-byte address of a Bluetooth device, written as 00:11:22:33:44:55 with the most
    /// significant byte first.
    /// </summary>
    public sealed class BluetoothAddress
    {
        private byte[] pBytes;

        /// <summary>
        /// Makes the address from its six bytes, most significant first.
        /// </summary>
        public BluetoothAddress(byte[] address)
        {
            if (address == null || address.Length != 6)
                throw new ArgumentException("A Bluetooth address has six bytes.", "address");
            pBytes = (byte[])address.Clone();
        }

        /// <summary>The address as the 64-bit number that sockets take.</summary>
        internal long ToInt64()
        {
            long result = 0;
            foreach (byte value in pBytes)
                result = (result << 8) | value;
            return result;
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            foreach (byte value in pBytes)
            {
                if (result.Length > 0)
                    result.Append(':');
                result.Append(value.ToString("X2", CultureInfo.InvariantCulture));
            }
            return result.ToString();
        }
    }
}
