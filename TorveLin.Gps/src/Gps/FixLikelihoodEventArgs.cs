/*
 * Carries a single FixLikelihood value to event handlers; the constructor sets it and a read-only
 * property exposes it.
 */
using System;

namespace TorveLin.Gps
{
    public sealed class FixLikelihoodEventArgs : EventArgs
    {
        private FixLikelihood oFixLikelihood;

        public FixLikelihoodEventArgs(FixLikelihood fixLikelihood)
        {
            oFixLikelihood = fixLikelihood;
        }

        public FixLikelihood FixLikelihood
        {
            get { return oFixLikelihood; }
        }
    }
}
