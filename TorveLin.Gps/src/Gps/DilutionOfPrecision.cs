using System;
using System.Globalization;

namespace TorveLin.Gps
{
    /// <summary>
    /// How much the geometry of the satellites in use weakens a fix: the smaller, the better.
    /// </summary>
    public struct DilutionOfPrecision
    {
        private double pValue;

        /// <summary>The worst value a receiver reports.</summary>
        public static readonly DilutionOfPrecision Maximum = new DilutionOfPrecision(50.0);
        public static readonly DilutionOfPrecision Fair = new DilutionOfPrecision(20.0);
        public static readonly DilutionOfPrecision Good = new DilutionOfPrecision(5.0);
        public static readonly DilutionOfPrecision Excellent = new DilutionOfPrecision(2.0);
        public static readonly DilutionOfPrecision Ideal = new DilutionOfPrecision(1.0);

        public DilutionOfPrecision(double value)
        {
            pValue = value;
        }

        public double Value
        {
            get { return pValue; }
        }

        public override string ToString()
        {
            return pValue.ToString(CultureInfo.CurrentCulture);
        }
    }
}
