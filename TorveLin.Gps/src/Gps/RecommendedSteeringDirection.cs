namespace TorveLin.Gps
{
	/// <summary>
	/// Represents a recommended steering direction.
	/// </summary>
	public enum RecommendedSteeringDirection
	{
		/// <summary>
		/// No recommended steering direction for this status update.
		/// </summary>
		None = 0,
		
		/// <summary>
		/// The recommended steering direction is left.
		/// </summary>
		Left = 1,
		
		/// <summary>
		/// The recommended steering direction is right.
		/// </summary>
		Right = 2
	}
}
