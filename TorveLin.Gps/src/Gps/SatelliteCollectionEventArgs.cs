/*
 * Carries a satellite collection to event handlers; it keeps the reference it is given, so
 * handlers see any later changes to that list.
 */
using System;

namespace TorveLin.Gps
{
    public sealed class SatelliteCollectionEventArgs : EventArgs
    {
        private SatelliteCollection oSatelliteCollection;

        public SatelliteCollectionEventArgs(SatelliteCollection satelliteCollection)
        {
            oSatelliteCollection = satelliteCollection;
        }

        public SatelliteCollection SatelliteCollection
        {
            get { return oSatelliteCollection; }
        }
    }
}
