namespace TorveLin.IO.Serial
{
	/// <summary>
	/// The serial ports by number; SerialDevice names them as Windows CE does, such as "COM4:".
	/// </summary>
	public enum CommunicationPort
	{
		Com4 = 4
	}
}
