/*
 * Event data carrying one read-only DateTime value, fixed at construction.
 */
using System;

namespace TorveLin
{
    public sealed class DateTimeEventArgs : EventArgs
    {
        private DateTime dDateTime;

        public DateTimeEventArgs(DateTime dateTime)
        {
            dDateTime = dateTime;
        }

        public DateTime DateTime
        {
            get { return dDateTime; }
        }
    }
}
