namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Indicates the type of flow control supported by the serial port.
	/// </summary>
	public enum FlowControl
	{
		/// <summary>
		/// No flow control.
		/// </summary>
		None = 0,
		
		/// <summary>
		/// XOn/XOff flow control.
		/// </summary>
		XOnXOff = 1,
		
		/// <summary>
		/// Hardware (RTS/CTS) flow control.
		/// </summary>
		Hardware = 2
	}
}
