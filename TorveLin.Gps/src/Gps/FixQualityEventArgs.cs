/*
 * Carries one FixQuality value to event handlers; the constructor sets it and it cannot change
 * afterwards.
 */
using System;

namespace TorveLin.Gps
{
    public sealed class FixQualityEventArgs : EventArgs
    {
        private FixQuality oFixQuality;

        public FixQualityEventArgs(FixQuality fixQuality)
        {
            oFixQuality = fixQuality;
        }

        public FixQuality FixQuality
        {
            get { return oFixQuality; }
        }
    }
}
