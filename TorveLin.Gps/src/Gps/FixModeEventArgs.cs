/*
 * Wraps one FixMode value for event handlers; it is set in the constructor and read-only after
 * that.
 */
using System;

namespace TorveLin.Gps
{
    public sealed class FixModeEventArgs : EventArgs
    {
        private FixMode oFixMode;

        public FixModeEventArgs(FixMode fixMode)
        {
            oFixMode = fixMode;
        }

        public FixMode FixMode
        {
            get { return oFixMode; }
        }
    }
}
