namespace TorveLin.Gps.Nmea
{
	/// <summary>
	/// Represents the method that handles a <see cref="NmeaSentenceExceptionEvent"/>.
	/// </summary>
	public delegate void NmeaSentenceExceptionEventHandler( object sender, NmeaSentenceExceptionEventArgs e );
}
