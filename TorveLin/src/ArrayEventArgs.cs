/*
 * Event data carrying a single Array; Empty is a shared instance whose Array is null.
 */
using System;

namespace TorveLin
{
    public sealed class ArrayEventArgs : EventArgs
    {
        public static readonly ArrayEventArgs Empty = new ArrayEventArgs(null);
        private Array oArray;

        public ArrayEventArgs(Array array)
        {
            oArray = array;
        }

        public Array Array
        {
            get { return oArray; }
        }
    }
}
