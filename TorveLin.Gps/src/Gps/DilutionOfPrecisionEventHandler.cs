namespace TorveLin.Gps
{
    /// <summary>
    /// Represents the method that handles the 
    /// <see cref="IGpsDevice.DilutionOfPrecisionChanged"/> event.
    /// </summary>
    public delegate void DilutionOfPrecisionEventHandler(
        object sender,
        DilutionOfPrecisionEventArgs e
        );
}
