/*
 * Event data carrying an Exception; DynamicEvent uses it to report handler failures through
 * ExceptionOccurred.
 */
using System;

namespace TorveLin
{
    public class ExceptionEventArgs : EventArgs
    {
        private Exception oException;

        public ExceptionEventArgs(Exception exception)
        {
            oException = exception;
        }

        public Exception Exception
        {
            get { return oException; }
        }
    }
}
