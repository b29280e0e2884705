namespace TorveLin.IO.Bluetooth
{
	/// <summary>
	/// Represents the flags for the WSASetService function.
	/// </summary>
	internal enum WSAESETSERVICEOP
	{
		/// <summary>
		/// The later members are numbered implicitly as 1 and 2. Inserting a member would shift
		/// them.
		/// </summary>
		RNRSERVICE_REGISTER = 0,
		RNRSERVICE_DEREGISTER,
		RNRSERVICE_DELETE
	}
}
