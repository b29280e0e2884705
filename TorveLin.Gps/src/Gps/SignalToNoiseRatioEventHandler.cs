namespace TorveLin.Gps
{
	/// <summary>
	/// Represents the method that handles a <see cref="SignalToNoiseRatioEvent"/>.
	/// </summary>
	public delegate void SignalToNoiseRatioEventHandler( object sender, SignalToNoiseRatioEventArgs e );
}
