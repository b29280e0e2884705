namespace TorveLin.Gps.Nmea
{
	/// <summary>
	/// Represents the method that handles a <see cref="NmeaSentenceEvent"/>.
	/// </summary>
	public delegate void NmeaSentenceEventHandler( object sender, NmeaSentenceEventArgs e );
}
