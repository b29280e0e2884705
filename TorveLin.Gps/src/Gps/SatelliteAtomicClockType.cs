namespace TorveLin.Gps
{
	/// <summary>
	/// Represents the types of atomic clocks on board a satellite.
	/// </summary>
	public enum SatelliteAtomicClockType
	{
		/// <summary>
		/// The satellite class was not able to be determined.
		/// </summary>
		Unknown = 0,
		
		/// <summary>
		/// The atomic clock on board the satellite is cesium-based.
		/// </summary>
		Cesium = 1,
		
		/// <summary>
		/// The atomic clock on board the satellite is rubidium-based.
		/// </summary>
		Rubidium = 2
	}
}
