/*
 * Declares the handler delegate for packet exception events.
 */
namespace TorveLin.IO
{
	public delegate void PacketExceptionEventHandler( object sender, PacketExceptionEventArgs e );
}
