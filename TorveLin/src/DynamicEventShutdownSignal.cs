using System;

namespace TorveLin
{
    /// <summary>
    /// Empties the DynamicEvent caches when it is finalized as the application terminates.
    /// </summary>
    internal sealed class DynamicEventShutdownSignal
    {
        /// <summary>
        /// <b type="override">DynamicEventShutdownSignal</b> overrides the system Finalize method to
        /// provide cleanup for DynamicEvent.
        /// </summary>
        ~DynamicEventShutdownSignal()
        {
            DynamicEvent.Dispose();
        }
    }
}
