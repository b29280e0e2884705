using System;

namespace TorveLin.Gps
{
    public sealed class FixMethodEventArgs : EventArgs
    {
        private FixMethod oFixMethod;

        public FixMethodEventArgs(FixMethod fixMethod)
        {
            oFixMethod = fixMethod;
        }

        public FixMethod FixMethod
        {
            get { return oFixMethod; }
        }
    }
}
