/*
 * Mirrors a native serial configuration record with sequential layout, so field order and sizes
 * must match the native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace TorveLin.IO.Serial
{
	[StructLayout( LayoutKind.Sequential )]
	internal struct COMMCONFIG
	{
        public int Size;
        public Int16 Version;
        public Int16 Reserved;
        public DCB DCB;
        public int ProviderSubType;
        public int ProviderOffset;
        public int ProviderSize;
        public byte ProviderData;
	}
}
