using System.Collections.Generic;

namespace TorveLin
{
    /// <summary>
    /// A list of positions, such as the points of a route.
    /// </summary>
    public class PositionCollection : List<Position>
    {
        public PositionCollection()
        {
        }

        public PositionCollection(int capacity)
            : base(capacity)
        {
        }
    }
}
