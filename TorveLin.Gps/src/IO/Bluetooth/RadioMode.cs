/*
 * Maps the three radio modes to explicit integers starting at zero.
 */
namespace TorveLin.IO.Bluetooth
{
	internal enum RadioMode : int
	{
        PowerOff = 0,
        Connectable = 1,
        Discoverable = 2
	}
}
