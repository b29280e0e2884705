namespace TorveLin.Gps
{
	/// <summary>
	/// Represents the method that handles a <see cref="DifferentialGpsType"/>
	/// event.
	/// </summary>
	public delegate void DifferentialGpsEventHandler( object sender, DifferentialGpsEventArgs e );
}
