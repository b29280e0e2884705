/*
 * Each flag is one distinct bit from 0x1 to 0x4000, so they combine with bitwise OR. DTR control
 * and RTS control each span two adjacent bits.
 */
using System;

namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Represents the flags used in the DCB structure.
	/// </summary>
	[Flags]
	internal enum DCBFlags : int
	{
		Binary = 0x00000001,
		Parity = 0x00000002,
		OutXCTSFlow = 0x00000004,
		OutXDSRFlow = 0x00000008,
		DTRControl1 = 0x00000010,
		DTRControl2 = 0x00000020,
		DSRSensitivity = 0x00000040,
		TXContinueOnXOff = 0x00000080,
		OutX = 0x00000100,
		InX = 0x00000200,
		ErrorChar = 0x00000400,
		Null = 0x00000800,
		RTSControl1 = 0x00001000,
		RTSControl2 = 0x00002000,
		AbortOnError = 0x00004000
    }
}
