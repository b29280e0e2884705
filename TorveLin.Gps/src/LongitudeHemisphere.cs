namespace TorveLin
{
    /// <summary>
    /// Tells on which side of the prime meridian a longitude lies.
    /// </summary>
    public enum LongitudeHemisphere
    {
        East,
        West
    }
}
