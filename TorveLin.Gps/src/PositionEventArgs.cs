/*
 * Carries one Position, such as a waypoint the emulator reached, to event handlers.
 */
using System;

namespace TorveLin
{
    public sealed class PositionEventArgs : EventArgs
    {
        private Position oPosition;

        public PositionEventArgs(Position position)
        {
            oPosition = position;
        }

        public Position Position
        {
            get { return oPosition; }
        }
    }
}
