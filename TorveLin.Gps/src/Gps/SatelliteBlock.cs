namespace TorveLin.Gps
{
	/// <summary>
	/// Represents the block within a constellation that a satellite belongs.
	/// </summary>
	public enum SatelliteBlock
	{
		/// <summary>
		/// The satellite block could not or has not yet been determined.
		/// </summary>
		Unknown = 0,
		
		/// <summary>
		/// The satellite belongs to the first block of satellites deployed
		/// for the Navstar GPS constellation.
		/// </summary>
		I = 1,
		
		/// <summary>
		/// The satellite belongs to the second block of satellites deployed
		/// for the Navatar GPS constellation.
		/// </summary>
		II = 2,
		
		/// <summary>
		/// The satellite belongs to the second advanced block of satellites 
		/// deployed for the Navatar GPS constellation.
		/// </summary>
		IIA = 3,
		
		/// <summary>
		/// The satellite belongs to the second advanced block of satellites 
		/// substituted for by the refurbished satellites.  These satellites
		/// have already reached their expected lifetimes and have lost a great
		/// amount of their functionality.  The refurbished satellites will 
		/// alleviate this problem by replacing the IIA-block satellites.
		/// </summary>
		IIR = 4
	}
}
