namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Represents the buffers to purge.
	/// </summary>
	internal enum PurgeBuffers : int
	{
		/// <summary>
		/// Listed out of numeric order; the values are the same as in PurgeFlags.
		/// </summary>
		RXAbort = 0x02,
		RXClear = 0x08,
		TXAbort = 0x01,
		TXClear = 0x04
	}
}
