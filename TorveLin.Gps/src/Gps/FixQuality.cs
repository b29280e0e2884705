namespace TorveLin.Gps
{
	/// <summary>
	/// Represents the fix quality types used by NMEA sentences.
	/// </summary>
	public enum FixQuality
	{
		/// <summary>
		/// The device cannot currently compute a fix.
		/// </summary>
		NoFix = 0,
		
		/// <summary>
		/// A GPS fix has been calculated using available, non-differential,
		/// SPS (standard precision) navigation signals.
		/// </summary>
		GpsFix = 1,
		
		/// <summary>
		/// A GPS fix has been calculated with at least three satellites in view
		/// using differential SPS (standard precision) navigation signals.
		/// </summary>
		DifferentialGpsFix = 2,
		
		/// <summary>
		/// The fix is estimated or has been calculated with less than three 
		/// satellites in view.
		/// </summary>
		Estimated = 3,
		
		/// <summary>
		/// The fix was provided by a navigation mode.  Real-time position not
		/// available.
		/// </summary>
		NavigationFixNoRealtimePosition = 4,
		
		/// <summary>
		/// The fix was provided by a real-time position mode.  Ambiguities are
		/// not fixed, yielding float solution accuracy.
		/// </summary>
		RealTimePositionAmbiguitiesNotFixed = 5,
		
		/// <summary>
		/// The fix was provided by a real-time position mode.  Ambiguities are
		/// fixed, yielding integer accuracy.
		/// </summary>
		RealTimePositionAmbiguitiesFixed = 6
	}
}
