using System;

namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Represents the flags of the dwPurgeFlags parameter of PurgeComm.
	/// </summary>
	[Flags]
	internal enum PurgeFlags : int
	{
		/// <summary>
		/// Cancel and purge bits can be combined to clear both directions in one call.
		/// </summary>
		CancelReceiving = 0x00000002,
		PurgeReceiving = 0x000000008,
		CancelSending = 0x00000001,
		PurgeSending = 0x00000004
	}
}
