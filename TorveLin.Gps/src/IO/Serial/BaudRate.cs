namespace TorveLin.IO.Serial
{
	/// <summary>
	/// The speeds of a serial line; each value is the rate in bits per second.
	/// </summary>
	public enum BaudRate
	{
		Baud4800 = 4800,
		Baud115200 = 115200
	}
}
