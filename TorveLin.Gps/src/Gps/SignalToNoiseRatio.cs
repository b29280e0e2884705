using System;

namespace TorveLin.Gps
{
    /// <summary>
    /// The strength of a satellite's signal in dB-Hz, as NMEA receivers report it.
    /// </summary>
    public struct SignalToNoiseRatio
    {
        private int pValue;

        public SignalToNoiseRatio(int value)
        {
            pValue = value;
        }

        public int Value
        {
            get { return pValue; }
        }

        public SignalToNoiseRatio Increment()
        {
            return new SignalToNoiseRatio(pValue + 1);
        }

        public SignalToNoiseRatio Decrement()
        {
            return new SignalToNoiseRatio(pValue - 1);
        }

        /// <summary>
        /// None for no signal, then Poor below 15, Moderate below 30, Good below 40, else
        /// Excellent.
        /// </summary>
        public SignalToNoiseRatioRating Rating
        {
            get
            {
                if (pValue <= 0)
                    return SignalToNoiseRatioRating.None;
                if (pValue < 15)
                    return SignalToNoiseRatioRating.Poor;
                if (pValue < 30)
                    return SignalToNoiseRatioRating.Moderate;
                if (pValue < 40)
                    return SignalToNoiseRatioRating.Good;
                return SignalToNoiseRatioRating.Excellent;
            }
        }

        public override string ToString()
        {
            return pValue + " dB (" + Rating + ")";
        }
    }
}
