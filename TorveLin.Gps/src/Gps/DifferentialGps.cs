/*
 * Holds the differential-correction state of a GPS fix: the correction type, the time of the last
 * correction, whether corrections are active, the ground-station id and the augmenting satellites.
 * Library code fills it in through the internal setters. LastUpdateChanged,
 * DifferentialFixObtained or DifferentialFixLost and StationIdChanged are handed to
 * DynamicEvent.BeginInvoke only when the matching stored value actually changes. SetType and
 * SetSatellites raise no event. ToString builds a readable summary from the active flag, the type,
 * the satellites and the station id.
 */
using System;
using System.Runtime.CompilerServices;
using System.Globalization;

namespace TorveLin.Gps
{
    public sealed class DifferentialGps : IFormattable
    {
        private DifferentialGpsType pType;
        private DateTime pLastUpdateUtc;
        private bool pIsActive;
        private int pStationId;
        private SatelliteCollection pSatellites;

        public event DifferentialGpsEventHandler LastUpdateChanged;
        public event DifferentialGpsEventHandler DifferentialFixObtained;
        public event DifferentialGpsEventHandler DifferentialFixLost;
        public event DifferentialGpsEventHandler StationIdChanged;

        internal DifferentialGps()
        { }

        internal void SetType(DifferentialGpsType type)
        { pType = type; }

        /// <summary>
        /// Converts a report time and a correction age into the moment of the last correction. For
        /// example, lastUpdateUtc 12:00:10 with an age of 3 s stores 12:00:07. The event fires only
        /// when that derived moment differs from the stored one.
        /// </summary>
        internal void SetAge(DateTime lastUpdateUtc, TimeSpan value)
        {
            DateTime fixTime = lastUpdateUtc; 
            fixTime = fixTime.AddMilliseconds(-value.TotalMilliseconds);

            if (pLastUpdateUtc.Equals(fixTime))
                return;

            pLastUpdateUtc = fixTime;

            if(LastUpdateChanged != null)
                DynamicEvent.BeginInvoke(LastUpdateChanged, this, new DifferentialGpsEventArgs(this));
        }

        internal void SetSatellites(SatelliteCollection satellites)
        { pSatellites = satellites; }

        /// <summary>
        /// A change to true raises DifferentialFixObtained and a change to false raises
        /// DifferentialFixLost. Setting the same value again raises neither.
        /// </summary>
        internal void SetIsActive(bool value)
        {
            if(pIsActive == value)
                return;

            pIsActive = value;

            if(pIsActive)
            {
                if(DifferentialFixObtained != null)
                    DynamicEvent.BeginInvoke(DifferentialFixObtained, this, new DifferentialGpsEventArgs(this));
            }
            else if(DifferentialFixLost != null)
                DynamicEvent.BeginInvoke(DifferentialFixLost, this, new DifferentialGpsEventArgs(this));
        }

        internal void SetStationId(int value)
        {
            if(pStationId == value)
                return;

            pStationId = value;

            if(StationIdChanged != null)
                DynamicEvent.BeginInvoke(StationIdChanged, this, new DifferentialGpsEventArgs(this));
        }

        public DateTime LastUpdateUtc
        { get { return pLastUpdateUtc; } }

        public DifferentialGpsType Type
        { get { return pType; } }

        public SatelliteCollection Satellites
        { get { return pSatellites; } }

        /// <summary>
        /// Measured from the stored correction moment to the current UTC time, so the value grows
        /// between updates. It is TimeSpan.Zero while corrections are inactive, whatever time is
        /// stored.
        /// </summary>
        public TimeSpan Age
        {
            get	
            {
                if(!IsActive)
                    return TimeSpan.Zero;

                DateTime now = DateTime.Now;
                return now.ToUniversalTime().Subtract(pLastUpdateUtc);
            }
        }
        
        public bool IsActive
        { get { return pIsActive; } }
        
        public int StationId
        { get { return pStationId; } }
        
        public override String ToString()
        { return ToString("G", CultureInfo.InvariantCulture); }

        /// <summary>
        /// Only the active flag, the type, the satellites and the station id shape the text.
        /// Inactive is checked first, so no type-specific text appears while corrections are off.
        /// </summary>
        public string ToString(string format, CultureInfo culture)
        {
            if (!pIsActive)
                return "(No differential GPS in effect.)";

            switch (pType)
            {
                case DifferentialGpsType.Waas:
                case DifferentialGpsType.Egnos:
                case DifferentialGpsType.Msas:
                    // For satellite-based augmentation, a null collection gives the unknown text.
                    // Exactly one satellite gives its name and signal rating. Zero or several
                    // satellites give the undocumented text.
                    if (pSatellites == null)
                        return "Augmented GPS satellite fix (unknown satellite)";
                    else
                    {
                        if (pSatellites.Count == 1)
                            return "GPS satellite fix enhanced by " + pSatellites[0].Name + " (Signal is " + pSatellites[0].SignalToNoiseRatio.Rating + ")";
                        else
                            return "Augmented GPS satellite fix (undocumented satellite)";
                    }
                case DifferentialGpsType.GroundStation:
                    return "GPS satellite fix enhanced by DGPS ground station #" + pStationId;
                default:
                    return "Unidentified DGPS corrections are in effect.";
            }
        }

	    /// <summary>
	    /// The provider is cast to CultureInfo, so callers must pass a CultureInfo or null. Any
	    /// other provider type causes an InvalidCastException.
	    /// </summary>
	    string IFormattable.ToString(string format, IFormatProvider formatProvider)
        { return ToString(format, (CultureInfo)formatProvider); }
    }
}
