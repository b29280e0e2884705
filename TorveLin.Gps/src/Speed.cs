using System;
using System.Globalization;

namespace TorveLin
{
    /// <summary>
    /// A rate of travel in a given unit.
    /// </summary>
    public struct Speed : IFormattable
    {
        private double pValue;
        private SpeedUnit pUnits;

        public static readonly Speed Empty = new Speed(0.0, SpeedUnit.Knots);

        public Speed(double value, SpeedUnit units)
        {
            pValue = value;
            pUnits = units;
        }

        public double Value
        {
            get { return pValue; }
        }

        public SpeedUnit Units
        {
            get { return pUnits; }
        }

        private static double MetersPerSecond(SpeedUnit units)
        {
            switch (units)
            {
                case SpeedUnit.Knots:
                    return 1852.0 / 3600.0;
                case SpeedUnit.MilesPerHour:
                    return 1609.344 / 3600.0;
                default:
                    return 1000.0 / 3600.0;
            }
        }

        private Speed ToUnitType(SpeedUnit units)
        {
            return new Speed(pValue * MetersPerSecond(pUnits) / MetersPerSecond(units), units);
        }

        public Speed ToKnots()
        {
            return ToUnitType(SpeedUnit.Knots);
        }

        /// <summary>
        /// Kilometers per hour where the current culture is metric, miles per hour elsewhere.
        /// </summary>
        public Speed ToLocalUnitType()
        {
            return ToUnitType(Distance.IsLocalMetric ? SpeedUnit.KilometersPerHour : SpeedUnit.MilesPerHour);
        }

        /// <summary>
        /// The sum in this speed's unit.
        /// </summary>
        public Speed Add(Speed value)
        {
            return new Speed(pValue + value.ToUnitType(pUnits).pValue, pUnits);
        }

        public Speed Subtract(Speed value)
        {
            return new Speed(pValue - value.ToUnitType(pUnits).pValue, pUnits);
        }

        /// <summary>
        /// The distance covered at this speed in the given time, in meters.
        /// </summary>
        public Distance ToDistance(TimeSpan time)
        {
            return new Distance(pValue * MetersPerSecond(pUnits) * time.TotalSeconds, DistanceUnit.Meters);
        }

        /// <summary>
        /// "v.v" gives the value in its unit with as many decimals as v's after the point.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format))
                return ToString("v.v", formatProvider) + " " + pUnits;
            return pValue.ToString(format.Replace('v', '0'), formatProvider);
        }

        public override string ToString()
        {
            return ToString("v.v", CultureInfo.CurrentCulture) + " " + pUnits;
        }
    }
}
