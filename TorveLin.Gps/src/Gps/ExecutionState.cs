using System;

namespace TorveLin.Gps
{
	/// <summary>
	/// Each state is a separate bit, so masks such as SafeForEvents (0x0001 | 0x0004 | 0x0010 =
	/// 0x0015) can be tested with &amp;. Unknown is 0 and can only be tested with ==.
	/// </summary>
	[Flags]
	public enum ExecutionState
	{
		/// <summary>
        /// The component is in a state that cannot be determined or otherwise
        /// is shutting down.  No methods may be called while the component
        /// is in this state.
        /// </summary>
        Unknown = 0x0000,
        
        /// <summary>
        /// The component is stopped and ready to be started.
        /// </summary>
        Stopped = 0x0001,
        
        /// <summary>
        /// The component is in the start-up process.
        /// </summary>
        Starting = 0x0002,
        
        /// <summary>
        /// The component is running.
        /// </summary>
        Running = 0x0004,
        
        /// <summary>
        /// The component is in the process of pausing.
        /// </summary>
        Pausing = 0x0008,
        
        /// <summary>
        /// The component is paused.
        /// </summary>
        Paused = 0x0010,
        
        /// <summary>
        /// The component is in the process of resuming after a pause.
        /// </summary>
        Resuming = 0x0020,
        
        /// <summary>
        /// The component is in the process of restarting after a break in
        /// communication with the device.
        /// </summary>
        Restarting = 0x0040,
        
        /// <summary>
        /// The operating system is in the process of suspending.
        /// </summary>
        DeviceSuspending = 0x0080,
        
        /// <summary>
        /// The operating system is in the process of resuming.
        /// </summary>
        DeviceResuming = 0x0100,
        
        /// <summary>
        /// The component is in the process of stopping.
        /// </summary>
        Stopping = 0x0200,
        
        /// <summary>
        /// The component is disposing.
        /// </summary>
        Disposing = 0x0400,
        
        /// <summary>
        /// The component is disposed.
        /// </summary>
        Disposed = 0x0800,
        
        /// <summary>
        /// Represents all safe states (Stopped, Running, Paused).
        /// </summary>
        SafeForEvents = Stopped | Running | Paused
	}
}
