using System;

namespace TorveLin.Gps.Emulators
{
    /// <summary>
    /// An emulator could not do what was asked of it.
    /// </summary>
    public sealed class EmulatorException : Exception
    {
        public EmulatorException(string message)
            : base(message)
        {
        }

        public EmulatorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
