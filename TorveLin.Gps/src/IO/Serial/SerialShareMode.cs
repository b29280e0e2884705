using System;

namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Represents the flags which defines how to share a file serial port.
	/// </summary>
	[Flags]
	internal enum SerialShareMode : uint
	{
		/// <summary>
		/// None requests no sharing, which means exclusive access.
		/// </summary>
		None = 0,
		Read = 0x00000001,
		Write = 0x00000002,
		Delete = 0x00000004
    }
}
