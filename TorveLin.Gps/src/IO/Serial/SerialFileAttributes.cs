/*
 * Attribute flags for CreateFile; SerialStream opens ports with Normal.
 */
namespace TorveLin.IO.Serial
{
	internal enum SerialFileAttributes : uint
	{
		Normal = 0x00000080
	}
}
