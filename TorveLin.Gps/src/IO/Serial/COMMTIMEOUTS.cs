/*
 * Holds five unsigned 32-bit serial timeouts with sequential layout, so their declared order must
 * stay as it is.
 */
using System;
using System.Runtime.InteropServices;

namespace TorveLin.IO.Serial
{
	[StructLayout( LayoutKind.Sequential )]
	internal struct COMMTIMEOUTS
	{
        public UInt32 ReadIntervalTimeout;
        public UInt32 ReadTotalTimeoutMultiplier;
        public UInt32 ReadTotalTimeoutConstant;
        public UInt32 WriteTotalTimeoutMultiplier;
        public UInt32 WriteTotalTimeoutConstant;
	}
}
