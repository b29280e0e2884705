namespace TorveLin
{
    /// <summary>
    /// The units a Distance can be measured in.
    /// </summary>
    public enum DistanceUnit
    {
        Meters,
        Foot
    }
}
