namespace TorveLin
{
    /// <summary>
    /// Tells on which side of the equator a latitude lies.
    /// </summary>
    public enum LatitudeHemisphere
    {
        North,
        South
    }
}
