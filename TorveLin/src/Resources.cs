using System;

namespace TorveLin
{
    /// <summary>
    /// Holds the messages of the library.
    /// </summary>
    internal static class Resources
    {
        internal const string ThreadPool_InvalidMaximumThreads = "The maximum number of threads must be at least one.";
        internal const string ThreadPool_InvalidMaximumQueueSize = "The maximum size of the queue must be at least one.";
    }
}
