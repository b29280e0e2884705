/*
 * Event data carrying one read-only TimeSpan; Empty is a shared instance holding TimeSpan.Zero.
 */
using System;

namespace TorveLin
{
    public sealed class TimeSpanEventArgs : EventArgs
    {
        public static readonly TimeSpanEventArgs Empty = new TimeSpanEventArgs(TimeSpan.Zero);
        private TimeSpan pTimeSpan;

        public TimeSpanEventArgs(TimeSpan timeSpan)
        {
            pTimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan
        {
            get { return pTimeSpan; }
        }
    }
}
