/*
 * Passes a packet-related exception to handlers, adding nothing to ExceptionEventArgs.
 */
using System;

namespace TorveLin.IO
{
    public class PacketExceptionEventArgs : ExceptionEventArgs
    {
        public PacketExceptionEventArgs(Exception exception)
            : base(exception)
        {
        }
    }
}
