namespace TorveLin.Gps
{
    /// <summary>
    /// Represents the method that handles the 
    /// <see cref="IGpsDevice.FixLikelihoodChanged"/> event.
    /// </summary>
    public delegate void FixLikelihoodEventHandler(
        object sender,
        FixLikelihoodEventArgs e
        );
}
