using System;
using System.Globalization;

namespace TorveLin
{
    /// <summary>
    /// An angle east (positive) or west (negative) of the prime meridian, in decimal degrees.
    /// </summary>
    public struct Longitude : IFormattable
    {
        private double pDecimalDegrees;

        public static readonly Longitude Empty = new Longitude(0.0, LongitudeHemisphere.East);

        public Longitude(int hours, double decimalMinutes, LongitudeHemisphere hemisphere)
            : this(Math.Abs(hours) + Math.Abs(decimalMinutes) / 60.0, hemisphere)
        {
        }

        public Longitude(double decimalDegrees, LongitudeHemisphere hemisphere)
        {
            pDecimalDegrees = Math.Abs(decimalDegrees);
            if (hemisphere == LongitudeHemisphere.West)
                pDecimalDegrees = -pDecimalDegrees;
        }

        public double DecimalDegrees
        {
            get { return pDecimalDegrees; }
        }

        public LongitudeHemisphere Hemisphere
        {
            get { return pDecimalDegrees < 0 ? LongitudeHemisphere.West : LongitudeHemisphere.East; }
        }

        public string ToString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The formats of Latitude, with "i" giving E or W and "hhhmm.mmmm" three degree digits.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (format == "i")
                return Hemisphere == LongitudeHemisphere.East ? "E" : "W";
            return Latitude.Format(pDecimalDegrees, format, formatProvider);
        }

        public override string ToString()
        {
            return ToString("d.dddddd", CultureInfo.CurrentCulture);
        }
    }
}
