using System;

namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Represents the flags in the COMSTAT structure.
	/// </summary>
	[Flags]
	internal enum COMSTATFlags : int
	{
		/// <summary>
		/// Each value is a single bit of the packed Flags field in COMSTAT.
		/// </summary>
		CTSHold = 0x01,
		DSRHold = 0x02,
		RLSDHold = 0x04,
		XOffHold = 0x08,
		XOffSent = 0x10,
		EOF = 0x20,
		Txim = 0x40
	}
}
