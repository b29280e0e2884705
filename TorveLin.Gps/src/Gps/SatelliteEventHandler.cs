namespace TorveLin.Gps
{
    /// <summary>
    /// Represents the method that handles the 
    /// <see cref="SatelliteBase.SignalToNoiseRatioChanged"/>,
    /// <see cref="SatelliteBase.HasAlmanacChanged"/>,
    /// <see cref="SatelliteBase.HasEphemerisChanged"/>,
    /// and 
    /// <see cref="SatelliteBase.IsDifferentialCorrectionsAvailableChanged"/> 
    /// events.
    /// </summary>
    public delegate void SatelliteEventHandler(
        object sender,
        SatelliteEventArgs e
        );
}
