namespace TorveLin.Gps
{
    /// <summary>
    /// Represents the method that handles the 
    /// <see cref="IGpsDevice.FixMethodChanged"/> event.
    /// </summary>
    public delegate void FixMethodEventHandler(
        object sender,
        FixMethodEventArgs e
        );
}
