/*
 * Declares a single Bluetooth address family value of 32.
 */
namespace TorveLin.IO.Bluetooth
{
    public enum BluetoothAddressFamily
    {
        Bluetooth = 32
    }
}
