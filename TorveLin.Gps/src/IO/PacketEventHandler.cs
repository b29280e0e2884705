/*
 * Declares the handler delegate that takes a sender and PacketEventArgs.
 */
namespace TorveLin.IO
{
    public delegate void PacketEventHandler(
        object sender,
        PacketEventArgs e
        );
}
