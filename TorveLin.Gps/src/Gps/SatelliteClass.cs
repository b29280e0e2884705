namespace TorveLin.Gps
{
	/// <summary>
	/// Represents the type of GPS constellation that a satellite belongs
	/// to.
	/// </summary>
	public enum SatelliteClass
	{
		/// <summary>
		/// The satellite class was not able to be determined.
		/// </summary>
		Unknown = 0,
		
		/// <summary>
		/// The satellite belongs to the Navstar GPS constellation.
		/// </summary>
		Navstar = 1,
		
		/// <summary>
		/// The satellite belongs to the Wide Area Augmentation System (WAAS)
		/// satellite constellation.
		/// </summary>
		Waas = 2,
		
		/// <summary>
		/// The satellite belongs to the European Geostationary Navigation
		/// Overlay System (EGNOS) augmentation satellite constellation.
		/// </summary>
		Egnos = 3,
		
		/// <summary>
		/// The satellite belongs to the Multi-Functional Satellite Augmentation
		/// System (MSAS) augmentation satellite constellation.
		/// </summary>
		Msas = 4
	}
}
