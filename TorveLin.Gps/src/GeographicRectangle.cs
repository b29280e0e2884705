/*
 * Represents a latitude/longitude box by its four edges and works out its midpoint and whether a
 * position lies within it. Both calculations treat a left longitude greater than the right one as
 * a box that wraps across the 180th meridian.
 */
using System;

namespace TorveLin
{
    /// <summary>
    /// An area between two latitudes and two longitudes; the left edge may lie east of the right
    /// one when the area crosses the 180th meridian.
    /// </summary>
    public struct GeographicRectangle
    {
        private Latitude pTop;
        private Longitude pLeft;
        private Latitude pBottom;
        private Longitude pRight;

        /// <summary>
        /// The whole earth.
        /// </summary>
        public static readonly GeographicRectangle Maximum = new GeographicRectangle(
            new Latitude(90, 0.0, LatitudeHemisphere.North), new Longitude(180.0, LongitudeHemisphere.West),
            new Latitude(90, 0.0, LatitudeHemisphere.South), new Longitude(180.0, LongitudeHemisphere.East));

        public GeographicRectangle(Latitude top, Longitude left, Latitude bottom, Longitude right)
        {
            pTop = top;
            pLeft = left;
            pBottom = bottom;
            pRight = right;
        }

        public Latitude Top
        {
            get { return pTop; }
        }

        public Longitude Left
        {
            get { return pLeft; }
        }

        public Latitude Bottom
        {
            get { return pBottom; }
        }

        public Longitude Right
        {
            get { return pRight; }
        }

        public Position Center
        {
            get
            {
                // For a wrapped box, 360 is added to the right edge before averaging: left 170 and
                // right -170 give a centre longitude of (170 + 190) / 2 = 180.
                double right = pRight.DecimalDegrees < pLeft.DecimalDegrees ? pRight.DecimalDegrees + 360.0 : pRight.DecimalDegrees;
                double latitude = (pTop.DecimalDegrees + pBottom.DecimalDegrees) / 2.0;
                double longitude = (pLeft.DecimalDegrees + right) / 2.0;
                return Position.FromDegrees(latitude, longitude);
            }
        }

        /// <summary>
        /// Whether the position lies inside the rectangle or on its edge.
        /// </summary>
        public bool IsOverlapping(Position position)
        {
            double latitude = position.Latitude.DecimalDegrees;
            double longitude = position.Longitude.DecimalDegrees;
            // A latitude above the top or below the bottom is outside; a position lying exactly on
            // an edge counts as inside.
            if (latitude > pTop.DecimalDegrees || latitude < pBottom.DecimalDegrees)
                return false;
            if (pLeft.DecimalDegrees <= pRight.DecimalDegrees)
                return longitude >= pLeft.DecimalDegrees && longitude <= pRight.DecimalDegrees;
            // In a wrapped box, inside means east of the left edge or west of the right one. With
            // left 170 and right -170, both 175 and -175 are inside and 0 is not.
            return longitude >= pLeft.DecimalDegrees || longitude <= pRight.DecimalDegrees;
        }
    }
}
