namespace TorveLin.Gps
{
	/// <summary>
	/// Represents the mode in which the GPS device is set to obtain a fix.
	/// </summary>
	public enum FixMode
	{
		/// <summary>
		/// Sets the GPS device to automatically switch between 2D and 3D fix
		/// attempts.
		/// </summary>
		Automatic = 0,
		
		/// <summary>
		/// Keeps the GPS device in exclusive 2D or 3D fix mode.
		/// </summary>
		Manual = 1
	}
}
