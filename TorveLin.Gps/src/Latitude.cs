using System;
using System.Globalization;
using System.Text;

namespace TorveLin
{
    /// <summary>
    /// An angle north (positive) or south (negative) of the equator, in decimal degrees.
    /// </summary>
    public struct Latitude : IFormattable
    {
        private double pDecimalDegrees;

        public Latitude(int hours, double decimalMinutes, LatitudeHemisphere hemisphere)
        {
            pDecimalDegrees = Math.Abs(hours) + Math.Abs(decimalMinutes) / 60.0;
            if (hemisphere == LatitudeHemisphere.South)
                pDecimalDegrees = -pDecimalDegrees;
        }

        public double DecimalDegrees
        {
            get { return pDecimalDegrees; }
        }

        public LatitudeHemisphere Hemisphere
        {
            get { return pDecimalDegrees < 0 ? LatitudeHemisphere.South : LatitudeHemisphere.North; }
        }

        public string ToString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// "i" gives the hemisphere letter, "d.d" the decimal degrees with as many decimals as
        /// d's after the point, and "hhmm.mmmm" the degrees padded to as many digits as h's
        /// followed by the minutes with as many decimals as m's after the point.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (format == "i")
                return Hemisphere == LatitudeHemisphere.North ? "N" : "S";
            return Format(pDecimalDegrees, format, formatProvider);
        }

        public override string ToString()
        {
            return ToString("d.dddddd", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Writes signed decimal degrees in the "d.d" or "hhmm.mmmm" form; Longitude shares it.
        /// </summary>
        internal static string Format(double decimalDegrees, string format, IFormatProvider formatProvider)
        {
            if (format == null || format.Length == 0 || format == "G")
                format = "d.dddddd";
            int point = format.IndexOf('.');
            int decimals = point < 0 ? 0 : format.Length - point - 1;
            string sign = decimalDegrees < 0 ? "-" : "";
            if (format[0] == 'd')
                return sign + Math.Abs(decimalDegrees).ToString("F" + decimals, formatProvider);

            int degreeDigits = format.LastIndexOf('h') + 1;
            // Rounding the whole angle in minutes carries 59.99995' over into the next degree.
            double minutes = Math.Round(Math.Abs(decimalDegrees) * 60.0, decimals);
            int degrees = (int)Math.Floor(minutes / 60.0);
            minutes -= degrees * 60.0;
            StringBuilder result = new StringBuilder(sign);
            result.Append(degrees.ToString(formatProvider).PadLeft(degreeDigits, '0'));
            result.Append(minutes.ToString("F" + decimals, formatProvider).PadLeft(decimals == 0 ? 2 : decimals + 3, '0'));
            return result.ToString();
        }
    }
}
