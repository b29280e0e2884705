namespace TorveLin.Gps
{
	/// <summary>
	/// Represents the degree to which a GPS device is determining its position.
	/// </summary>
	public enum FixLikelihood
	{
		/// <summary>
		/// A location has been calculated, but it is of uncertain validity.
		/// </summary>
		Unlikely = 40, 
		
		/// <summary>
		/// The device is attempting to calculate a location to determine its 
		/// position.
		/// </summary>
		Possible = 80,
		
		/// <summary>
		/// The device is attempting to calculate a location to determine its
		/// position, but has succeeded several times.
		/// </summary>
		Likely = 105,
		
		/// <summary>
		/// The device has frequently but not consistently determined its 
		/// location.
		/// </summary>
		Certain = 135
	}
}
