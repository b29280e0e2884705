/*
 * Models a point on a spherical earth as a Latitude and Longitude pair and does great-circle math
 * on it. BearingTo, TranslateTo and Equals turn degrees into radians and apply spherical
 * trigonometry with one shared earth radius. TranslateTo and Random pass their raw degrees through
 * FromDegrees, which wraps longitude into range before building the value. ToString prints
 * unsigned degrees followed by hemisphere letters.
 */
using System;
using System.Globalization;

namespace TorveLin
{
    /// <summary>
    /// A point on the earth, taken as a sphere of the mean earth radius.
    /// </summary>
    public struct Position
    {
        /// <summary>
        /// TranslateTo divides by this radius to get a central angle, and Equals multiplies by it
        /// to turn an angle back into meters.
        /// </summary>
        private const double EarthRadiusMeters = 6371008.8;
        /// <summary>
        /// System.Random is not thread-safe, so Random locks this one shared instance while drawing
        /// from it.
        /// </summary>
        private static Random Generator = new Random();

        private Latitude pLatitude;
        private Longitude pLongitude;

        /// <summary>
        /// The position at zero latitude and longitude, which also stands for no position.
        /// </summary>
        public static readonly Position Empty = new Position();

        public Position(Latitude latitude, Longitude longitude)
        {
            pLatitude = latitude;
            pLongitude = longitude;
        }

        public Latitude Latitude
        {
            get { return pLatitude; }
        }

        public Longitude Longitude
        {
            get { return pLongitude; }
        }

        public bool IsEmpty
        {
            // The comparison with zero is exact, so a real fix at zero latitude and zero longitude
            // also reads as empty.
            get { return pLatitude.DecimalDegrees == 0.0 && pLongitude.DecimalDegrees == 0.0; }
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        private static double ToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        internal static Position FromDegrees(double latitude, double longitude)
        {
            // Wraps longitude into [-180, 180): 190 gives 730 % 360 - 180 = -170, and 180 gives
            // -180. The sum stays positive for any input above -540, which covers the values
            // TranslateTo and Random pass in.
            longitude = (longitude + 540.0) % 360.0 - 180.0;
            // Latitude is passed as zero whole degrees plus its absolute value in minutes, and
            // only the hemisphere carries its sign.
            return new Position(
                new Latitude(0, Math.Abs(latitude) * 60.0, latitude < 0 ? LatitudeHemisphere.South : LatitudeHemisphere.North),
                new Longitude(longitude, longitude < 0 ? LongitudeHemisphere.West : LongitudeHemisphere.East));
        }

        /// <summary>
        /// The initial great-circle bearing from this position to the destination.
        /// </summary>
        public Azimuth BearingTo(Position destination)
        {
            double lat1 = ToRadians(pLatitude.DecimalDegrees);
            double lat2 = ToRadians(destination.pLatitude.DecimalDegrees);
            double deltaLongitude = ToRadians(destination.pLongitude.DecimalDegrees - pLongitude.DecimalDegrees);
            // For two points on the equator with the destination to the east, y = sin(dLon) and x
            // = 0, so Atan2 gives 90 degrees. Atan2 yields results from -180 to 180 degrees.
            double y = Math.Sin(deltaLongitude) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(deltaLongitude);
            return new Azimuth(ToDegrees(Math.Atan2(y, x)));
        }

        /// <summary>
        /// The position reached by travelling the distance along the great circle that leaves
        /// this position at the given bearing.
        /// </summary>
        public Position TranslateTo(Azimuth bearing, Distance distance)
        {
            // Converts the distance into the angle it spans at the earth's center; 1000 m gives
            // about 0.000157 radians.
            double angle = distance.ToMeters().Value / EarthRadiusMeters;
            double course = ToRadians(bearing.DecimalDegrees);
            double lat1 = ToRadians(pLatitude.DecimalDegrees);
            double lon1 = ToRadians(pLongitude.DecimalDegrees);
            // Leaving latitude 0 due north (course 0) gives lat2 = asin(sin angle) = angle, and
            // the longitude term is Atan2(0, ...) = 0, so only the latitude moves.
            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(angle) + Math.Cos(lat1) * Math.Sin(angle) * Math.Cos(course));
            double lon2 = lon1 + Math.Atan2(Math.Sin(course) * Math.Sin(angle) * Math.Cos(lat1), Math.Cos(angle) - Math.Sin(lat1) * Math.Sin(lat2));
            return FromDegrees(ToDegrees(lat2), ToDegrees(lon2));
        }

        /// <summary>
        /// Whether the great-circle distance to the other position is at most the tolerance, in
        /// meters.
        /// </summary>
        public bool Equals(Position value, double tolerance)
        {
            double lat1 = ToRadians(pLatitude.DecimalDegrees);
            double lat2 = ToRadians(value.pLatitude.DecimalDegrees);
            double sinLatitude = Math.Sin((lat2 - lat1) / 2.0);
            double sinLongitude = Math.Sin(ToRadians(value.pLongitude.DecimalDegrees - pLongitude.DecimalDegrees) / 2.0);
            // Min clamps rounding above 1, which would make Asin return NaN and the comparison
            // false.
            double a = sinLatitude * sinLatitude + Math.Cos(lat1) * Math.Cos(lat2) * sinLongitude * sinLongitude;
            return 2.0 * EarthRadiusMeters * Math.Asin(Math.Min(1.0, Math.Sqrt(a))) <= tolerance;
        }

        public bool IsWithin(GeographicRectangle rectangle)
        {
            return rectangle.IsOverlapping(this);
        }

        /// <summary>
        /// A position chosen at random inside the rectangle.
        /// </summary>
        public static Position Random(GeographicRectangle rectangle)
        {
            double north, east;
            lock (Generator)
            {
                north = Generator.NextDouble();
                east = Generator.NextDouble();
            }
            double bottom = rectangle.Bottom.DecimalDegrees;
            double left = rectangle.Left.DecimalDegrees;
            double right = rectangle.Right.DecimalDegrees;
            // A right edge west of the left edge means the rectangle crosses the 180th meridian.
            // Left 170 and right -170 make right 190, a width of 20 degrees, and FromDegrees wraps
            // any result past 180 back to a negative value.
            if (right < left)
                right += 360.0;
            return FromDegrees(bottom + north * (rectangle.Top.DecimalDegrees - bottom), left + east * (right - left));
        }

        public override string ToString()
        {
            // Minus signs are stripped because the hemisphere letters from the "i" format already
            // carry the sign.
            return pLatitude.ToString("d.dddddd", CultureInfo.CurrentCulture).Replace("-", "") + pLatitude.ToString("i") + " "
                + pLongitude.ToString("d.dddddd", CultureInfo.CurrentCulture).Replace("-", "") + pLongitude.ToString("i");
        }
    }
}
