namespace TorveLin.IO
{
    /// <summary>
    /// Represents the method that handles the
    /// <see cref="IDevice.ExceptionOccurred"/> event.
    /// </summary>
    public delegate void DeviceEventHandler( object sender, DeviceEventArgs e );
}
