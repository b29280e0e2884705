using System;

namespace TorveLin.IO.Bluetooth
{
	/// <summary>
	/// Represents the scan types.
	/// </summary>
	[Flags]
	internal enum ScanMask : byte
	{
		/// <summary>
		/// Disables scanning.
		/// </summary>
		None = 0x00,
		
		/// <summary>
		/// Enables scanning for inquiry requests (discoverable mode).
		/// </summary>
		Inquiry = 0x01,
		
		/// <summary>
		/// Enables scanning for page requests.
		/// </summary>
		Page = 0x02
	}
}
