namespace TorveLin.Gps
{
    /// <summary>
    /// Represents the method that handles the 
    /// <see cref="IGpsDevice.SatellitesInViewChanged"/> event.
    /// </summary>
    public delegate void SatelliteCollectionEventHandler(
        object sender,
        SatelliteCollectionEventArgs e
        );
}
