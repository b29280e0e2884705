/*
 * Event data for the differential-GPS events, carrying the sender's DifferentialGps object itself,
 * so handlers read its values as they are when they look.
 */
using System;

namespace TorveLin.Gps
{
    public sealed class DifferentialGpsEventArgs : EventArgs
    {
        private DifferentialGps oDifferentialGps;
		
        public DifferentialGpsEventArgs(DifferentialGps differentialGps)
        { 
            oDifferentialGps = differentialGps;
        }

        public DifferentialGps DifferentialGps
        { get { return oDifferentialGps; } }
    }
}
