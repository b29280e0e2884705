/*
 * Maps Bluetooth protocol names to fixed, explicitly assigned integer values.
 */
namespace TorveLin.IO.Bluetooth
{
	public enum BluetoothProtocolType
	{
		Sdp = 1,
		Udp = 2,
		RFComm = 3,
		Tcp = 4,
		TcsBin = 5,
		TcsAt = 6,
		Obex = 8,
		L2Cap = 256
	}
}
