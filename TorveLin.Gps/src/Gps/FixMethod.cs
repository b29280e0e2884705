namespace TorveLin.Gps
{
	/// <summary>
	/// Represents the degree to which the GPS satellite configuration can be 
	/// used to determine the position.
	/// </summary>
	public enum FixMethod
	{
		/// <summary>
		/// Less than four satellites are in view.
		/// </summary>
		NoFix = 0,
		
		/// <summary>
		/// Only three satellites are in view.
		/// </summary>
		Fix2D = 1,
		
		/// <summary>
		/// Four or more satellites are in view.
		/// </summary>
		Fix3D = 2
	}
}
