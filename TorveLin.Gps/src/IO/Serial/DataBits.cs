namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Represents the data bit settings of a serial device.
	/// </summary>
	public enum DataBits : int
	{
		/// <summary>
		/// 4 data bits
		/// </summary>
        Four = 4,
        
        /// <summary>
        /// 5 data bits
        /// </summary>
        Five = 5,
        
        /// <summary>
        /// 6 data bits
        /// </summary>
        Six = 6,
        
        /// <summary>
        /// 7 data bits
        /// </summary>
        Seven = 7,
        
        /// <summary>
        /// 8 data bits
        /// </summary>
        Eight = 8
	}
}
