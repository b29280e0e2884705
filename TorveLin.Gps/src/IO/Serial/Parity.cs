namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Represents the different types of parity checking used by the serial
	/// port.
	/// </summary>
	public enum Parity
	{
		/// <summary>
		/// No parity checking.
		/// </summary>
		None = 0,
		
		/// <summary>
		/// Odd parity.
		/// </summary>
		Odd = 1,
		
		/// <summary>
		/// Even parity.
		/// </summary>
		Even = 2,
		
		/// <summary>
		/// Mark parity.
		/// </summary>
		Mark = 3,
		
		/// <summary>
		/// Space parity.
		/// </summary>
		Space = 4	
	}
}
