using System;

namespace TorveLin
{
    /// <summary>
    /// Represents a method that handles an exception reported through ExceptionEventArgs.
    /// </summary>
    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);
}
