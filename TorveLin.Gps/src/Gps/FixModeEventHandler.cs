namespace TorveLin.Gps
{
    /// <summary>
    /// Represents the method that handles the 
    /// <see cref="IGpsDevice.FixModeChanged"/> event.
    /// </summary>
    public delegate void FixModeEventHandler(
        object sender,
        FixModeEventArgs e
        );
}
