/*
 * Carries one DilutionOfPrecision value to event handlers. The constructor sets it, and it is only
 * readable after that.
 */
using System;

namespace TorveLin.Gps
{
    public sealed class DilutionOfPrecisionEventArgs : EventArgs
    {
        private DilutionOfPrecision oDilutionOfPrecision;

        public DilutionOfPrecisionEventArgs(DilutionOfPrecision dilutionOfPrecision)
        {
            oDilutionOfPrecision = dilutionOfPrecision;
        }

        public DilutionOfPrecision DilutionOfPrecision
        {
            get { return oDilutionOfPrecision; }
        }
    }
}
