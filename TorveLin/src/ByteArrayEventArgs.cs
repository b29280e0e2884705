/*
 * Event data carrying a byte array, stored and returned as the same reference it was given.
 */
using System;

namespace TorveLin
{
    public sealed class ByteArrayEventArgs : EventArgs
    {
        private byte[] pBytes;

        public ByteArrayEventArgs(byte[] bytes)
        {
            pBytes = bytes;
        }

        public byte[] Bytes
        {
            get { return pBytes; }
        }
    }
}
