using System;

namespace TorveLin.IO.Bluetooth {
	/// <summary>
	/// The raw bytes of a Bluetooth name-space blob; the derived types lay out their fields in it.
	/// </summary>
	class BTHNS_BLOB {
		protected byte[] m_data;
	}
}
