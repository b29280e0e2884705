using System;
using TorveLin;

namespace TorveLin.Gps
{
	/// <summary>
	/// Represents <see cref="Satellite"/> information returned by a <see cref="GpsService"/> in response to a request to obtain satellite information sent by a <see cref="Gps"/> instance.
	/// </summary>
	public sealed class SatelliteEventArgs: EventArgs
	{
		private Satellite oSatellite;
		#region Constructor
		/// <summary>
		/// Create a new instance of SatelliteEventArgs.
		/// </summary>
		/// <param name="satellite"></param>
		public SatelliteEventArgs(Satellite satellite)
		{
			// Stored without any check; the class has no setter, so the Satellite property always
			// returns this value.
			oSatellite = satellite;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Get's information about a specific satellite.
		/// </summary>
		public Satellite Satellite
		{
			get{return oSatellite;}
		}
		#endregion
	}
}
