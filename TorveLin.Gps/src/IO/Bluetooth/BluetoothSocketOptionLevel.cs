/*
 * Maps Bluetooth socket option level names to explicit integer values.
 */
namespace TorveLin.IO.Bluetooth
{
    public enum BluetoothSocketOptionLevel
    {
        RFComm = 3,
        BthTdi = 256,
        Sdp = 257
    }
}
