using System;
using System.Globalization;

namespace TorveLin
{
    /// <summary>
    /// A length in a given unit.
    /// </summary>
    public struct Distance : IFormattable
    {
        private const double MetersPerFoot = 0.3048;

        private double pValue;
        private DistanceUnit pUnits;

        public static readonly Distance Empty = new Distance(0.0, DistanceUnit.Meters);

        public Distance(double value, DistanceUnit units)
        {
            pValue = value;
            pUnits = units;
        }

        public double Value
        {
            get { return pValue; }
        }

        public DistanceUnit Units
        {
            get { return pUnits; }
        }

        /// <summary>
        /// Whether the current culture measures in metric units; the invariant culture does.
        /// </summary>
        internal static bool IsLocalMetric
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                if (culture.IsNeutralCulture || culture.Name.Length == 0)
                    return true;
                return new RegionInfo(culture.Name).IsMetric;
            }
        }

        public Distance ToMeters()
        {
            return new Distance(pUnits == DistanceUnit.Foot ? pValue * MetersPerFoot : pValue, DistanceUnit.Meters);
        }

        private Distance ToFeet()
        {
            return new Distance(ToMeters().Value / MetersPerFoot, DistanceUnit.Foot);
        }

        /// <summary>
        /// Meters where the current culture is metric, feet elsewhere.
        /// </summary>
        public Distance ToLocalUnitType()
        {
            return IsLocalMetric ? ToMeters() : ToFeet();
        }

        /// <summary>
        /// The sum in this distance's unit.
        /// </summary>
        public Distance Add(Distance value)
        {
            return new Distance(ToMeters().Value + value.ToMeters().Value, DistanceUnit.Meters).ToUnitType(pUnits);
        }

        public Distance Subtract(Distance value)
        {
            return Add(new Distance(-value.pValue, value.pUnits));
        }

        private Distance ToUnitType(DistanceUnit units)
        {
            return units == DistanceUnit.Foot ? ToFeet() : ToMeters();
        }

        /// <summary>
        /// "v.v" gives the value in its unit with as many decimals as v's after the point.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format))
                return ToString("v.v", formatProvider) + (pUnits == DistanceUnit.Foot ? " ft" : " m");
            return pValue.ToString(format.Replace('v', '0'), formatProvider);
        }

        public override string ToString()
        {
            return ToString("v.v", CultureInfo.CurrentCulture) + (pUnits == DistanceUnit.Foot ? " ft" : " m");
        }
    }
}
