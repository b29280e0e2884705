namespace TorveLin.Gps
{
	/// <summary>
	/// Represents the different types of differential GPS infrastructures.
	/// </summary>
	public enum DifferentialGpsType
	{
		/// <summary>
		/// No differential signal is being used.
		/// </summary>
		None = 0,
		
		/// <summary>
		/// Differential GPS is provided by a ground station.
		/// </summary>
		GroundStation = 1,
		
		/// <summary>
		/// Differential GPS is provided by the Wide Area Augmentation System.
		/// </summary>
		Waas = 2,
		
		/// <summary>
		/// Differential GPS is provided by the European Geostationary navigation 
		/// Overlay Service.
		/// </summary>
		Egnos = 3,
		
		/// <summary>
		/// Differential GPS is provided by the Multi-Functional Satellite 
		/// Augmentation System.
		/// </summary>
		Msas = 4
	}
}
