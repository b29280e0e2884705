using System;

namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Represents the flags for the dwDesiredAccess parameter of the 
	/// CreateFile function.
	/// </summary>
	[Flags]
	internal enum SerialMode : uint
	{
		/// <summary>
		/// 0x80000000 fits only because the backing type is uint, so it must stay unsigned.
		/// </summary>
		GenericRead = 0x80000000,
		GenericWrite = 0x40000000,
		GenericExecute = 0x20000000,
		GenericAll = 0x10000000
	}
}
