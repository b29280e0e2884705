using System;

namespace TorveLin
{
    /// <summary>
    /// Inside the TorveLin namespace this name is found before System.TimeoutException, so code
    /// that needs both must qualify them.
    /// </summary>
    public sealed class TimeoutException : Exception
    {
        public TimeoutException()
        {
        }

        public TimeoutException(string message) : base(message)
        {
        }

        public TimeoutException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public sealed class TimeoutExceptionEventArgs : EventArgs
    {
        private TimeoutException pTimeoutException;
        /// <summary>
        /// Empty carries a null exception.
        /// </summary>
        public static readonly TimeoutExceptionEventArgs Empty = new TimeoutExceptionEventArgs(null);

        public TimeoutExceptionEventArgs(TimeoutException exception)
        {
            pTimeoutException = exception;
        }

        public TimeoutException TimeoutException
        {
            get { return pTimeoutException; }
        }
    }
}
