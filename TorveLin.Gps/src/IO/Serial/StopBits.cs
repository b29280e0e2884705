namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Represents the different stop bits settings.
	/// </summary>
	public enum StopBits : int
	{
		/// <summary>
		/// 1 stop bit
		/// </summary>
        One = 1,
        
        /// <summary>
        /// 2 stop bits
        /// </summary>
        Two = 2,
        
        /// <summary>
        /// 1.5 stop bits
        /// </summary>
        OnePointFive = 3
	}
}
