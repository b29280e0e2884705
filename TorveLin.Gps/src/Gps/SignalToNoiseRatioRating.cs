namespace TorveLin.Gps
{
	/// <summary>
	/// Represents the possible SNR ratings.
	/// </summary>
	public enum SignalToNoiseRatioRating
	{
        /// <summary>
        /// The rating is undetermined or an unknown value.
        /// </summary>
		None = 0,
		
		/// <summary>
		/// The SNR rating is poor.
		/// </summary>
		Poor = 1,
		
		/// <summary>
		/// The SNR rating is moderate.
		/// </summary>
		Moderate = 2,
		
		/// <summary>
		/// The SNR rating is good.
		/// </summary>
		Good = 3,
		
		/// <summary>
		/// The SNR rating is excellent.
		/// </summary>
		Excellent = 4
	}
}
