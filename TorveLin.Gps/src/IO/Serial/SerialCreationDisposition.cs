namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Represents the creation disposition when opening a serial port handle.
	/// </summary>
	internal enum SerialCreationDisposition : uint
	{
		/// <summary>
		/// Values start at 1; 0 is not a member.
		/// </summary>
		New = 1,
		CreateAlways = 2,
		OpenExisting = 3,
		OpenAlways = 4,
		TruncateExisting = 5
	}
}
