namespace TorveLin
{
    /// <summary>
    /// The units a Speed can be measured in.
    /// </summary>
    public enum SpeedUnit
    {
        Knots,
        MilesPerHour,
        KilometersPerHour
    }
}
