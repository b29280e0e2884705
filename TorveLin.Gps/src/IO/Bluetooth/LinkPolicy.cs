using System;

namespace TorveLin.IO.Bluetooth
{
	/// <summary>
	/// Represents the link policies that are supported by the local radio.
	/// </summary>
	[Flags]
	internal enum LinkPolicy : short
	{
		/// <summary>
		/// Disables all link policies.
		/// </summary>
		Disabled = 0x0000,
		
		/// <summary>
		/// Enables master/slave switching.
		/// </summary>
		MasterSlave = 0x0001,
		
		/// <summary>
		/// Enables Hold Mode.
		/// </summary>
		Hold = 0x0002,
		
		/// <summary>
		/// Enables Sniff Mode.
		/// </summary>
		Sniff = 0x0004,
		
		/// <summary>
		/// Enables Park Mode.
		/// </summary>
		Park = 0x0008
	}
}
