namespace TorveLin.Gps
{
    /// <summary>
    /// Represents the method that handles the 
    /// <see cref="IGpsDevice.FixQualityChanged"/> event.
    /// </summary>
    public delegate void FixQualityEventHandler(
        object sender,
        FixQualityEventArgs e
        );
}
