/*
 * Carries one signal-to-noise ratio to event handlers; being a struct, the value is copied in, so
 * it cannot change afterwards.
 */
using System;

namespace TorveLin.Gps
{
    public sealed class SignalToNoiseRatioEventArgs : EventArgs
    {
        private SignalToNoiseRatio oSignalToNoiseRatio;

        public SignalToNoiseRatioEventArgs(SignalToNoiseRatio signalToNoiseRatio)
        {
            oSignalToNoiseRatio = signalToNoiseRatio;
        }

        public SignalToNoiseRatio SignalToNoiseRatio
        {
            get { return oSignalToNoiseRatio; }
        }
    }
}
