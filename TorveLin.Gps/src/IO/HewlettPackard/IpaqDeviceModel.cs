/*
 * Lists device models, with Unknown first so that it is the zero value.
 */
namespace TorveLin.IO.HewlettPackard
{
	public enum IpaqDeviceModel
	{
		Unknown,
		HW6510,
		HW6515
	}
}
