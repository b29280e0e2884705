/*
 * Sequentially laid out interop struct holding only a size field.
 */
using System.Runtime.InteropServices;

namespace TorveLin.IO.Bluetooth
{
	[StructLayout( LayoutKind.Sequential )]
	internal struct BLUETOOTH_FIND_RADIO_PARAMS
	{
		public int dwSize;
	}
}
