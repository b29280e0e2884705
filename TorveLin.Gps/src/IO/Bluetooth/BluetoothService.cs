namespace TorveLin.IO.Bluetooth
{
	/// <summary>
	/// A base class for all Bluetooth services.
	/// </summary>
	internal abstract class BluetoothService
	{
		/// <summary>
		/// Create a new instance of BluetoothService.
		/// </summary>
		protected BluetoothService()
		{
		}
	}
}
