/*
 * Declares the handler signature for events that carry a PositionEventArgs.
 */
namespace TorveLin
{
    public delegate void PositionEventHandler(object sender, PositionEventArgs e);
}
