using System;

namespace TorveLin.Gps
{
    /// <summary>
    /// A satellite in view: its pseudorandom number, where it stands in the sky and how well it is
    /// heard.
    /// </summary>
    public sealed class Satellite
    {
        private int pPseudorandomNumber;
        private Azimuth pAzimuth;
        private int pElevation;
        private SignalToNoiseRatio pSignalToNoiseRatio;

        public Satellite(int pseudorandomNumber, Azimuth azimuth, int elevation, SignalToNoiseRatio signalToNoiseRatio)
        {
            pPseudorandomNumber = pseudorandomNumber;
            pAzimuth = azimuth;
            pElevation = elevation;
            pSignalToNoiseRatio = signalToNoiseRatio;
        }

        public int PseudorandomNumber
        {
            get { return pPseudorandomNumber; }
        }

        public Azimuth Azimuth
        {
            get { return pAzimuth; }
        }

        /// <summary>The angle above the horizon, in degrees.</summary>
        public int Elevation
        {
            get { return pElevation; }
        }

        public SignalToNoiseRatio SignalToNoiseRatio
        {
            get { return pSignalToNoiseRatio; }
        }

        /// <summary>
        /// Whether the satellite is used in the fix: its signal is at least moderate.
        /// </summary>
        public bool IsFixed
        {
            get { return pSignalToNoiseRatio.Rating >= SignalToNoiseRatioRating.Moderate; }
        }

        public string Name
        {
            get { return "PRN " + pPseudorandomNumber; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
