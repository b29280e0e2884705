/*
 * Flags meant to be combined with bitwise OR; each value is a single distinct bit except
 * LUP_RETURN_ALL.
 */
namespace TorveLin.IO.Bluetooth
{
	using System;
	
	/// <summary>
	/// Represents the flags in the dwControlFlags parameter of 
	/// WSALookupServiceBegin.
	/// </summary>
	[Flags]
	enum LookupFlags : uint
	{
		LUP_DEEP               = 0x0001,
		LUP_CONTAINERS         = 0x0002,
		LUP_NOCONTAINERS       = 0x0004,
		LUP_NEAREST            = 0x0008,
		LUP_RETURN_NAME        = 0x0010,
		LUP_RETURN_TYPE        = 0x0020,
		LUP_RETURN_VERSION     = 0x0040,
		LUP_RETURN_COMMENT     = 0x0080,
		LUP_RETURN_ADDR        = 0x0100,
		LUP_RETURN_BLOB        = 0x0200,
		LUP_RETURN_ALIASES     = 0x0400,
		LUP_RETURN_QUERY_STRING = 0x0800,
		/// <summary>
		/// 0x0FF0 is the union of the eight LUP_RETURN_* bits, 0x0010 through 0x0800, so it
		/// requests all of them at once.
		/// </summary>
		LUP_RETURN_ALL          = 0x0FF0,
		LUP_RES_SERVICE         = 0x8000,

		LUP_FLUSHCACHE         = 0x1000,
		LUP_FLUSHPREVIOUS      = 0x2000
	}
}
