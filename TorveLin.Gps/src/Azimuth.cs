using System;
using System.Globalization;

namespace TorveLin
{
    /// <summary>
    /// A direction measured clockwise from north, in decimal degrees from 0 up to 360.
    /// </summary>
    public struct Azimuth : IFormattable
    {
        private static Random Generator = new Random();
        private double pDecimalDegrees;

        public static readonly Azimuth Empty = new Azimuth(0.0);

        public Azimuth(double decimalDegrees)
        {
            pDecimalDegrees = decimalDegrees % 360.0;
            if (pDecimalDegrees < 0)
                pDecimalDegrees += 360.0;
        }

        public double DecimalDegrees
        {
            get { return pDecimalDegrees; }
        }

        public static Azimuth Parse(string value, IFormatProvider formatProvider)
        {
            return new Azimuth(double.Parse(value, formatProvider));
        }

        public static Azimuth Random()
        {
            lock (Generator)
                return new Azimuth(Generator.NextDouble() * 360.0);
        }

        /// <summary>
        /// "d.d" gives the decimal degrees with as many decimals as d's after the point.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return Latitude.Format(pDecimalDegrees, format, formatProvider);
        }

        public override string ToString()
        {
            return ToString("d.d", CultureInfo.CurrentCulture);
        }
    }
}
