/*
 * Event data with a Canceled flag that starts at the constructor's value; handlers can set it, and
 * the raiser reads it afterwards.
 */
using System;

namespace TorveLin
{
    public sealed class CancelableEventArgs : EventArgs
    {
        private bool pCanceled;

        public CancelableEventArgs(bool isCanceled)
        {
            pCanceled = isCanceled;
        }

        public bool Canceled
        {
            get { return pCanceled; }
            set { pCanceled = value; }
        }
    }
}
