using System;
using System.Text;

namespace TorveLin.Gps.Nmea
{
	/// <summary>
	/// Builds a $GPGGA sentence: time, position, fix quality, satellites in use, horizontal
	/// dilution of precision, altitude, geoidal separation and the age and station of DGPS data.
	/// </summary>
	public sealed class GpggaSentence : NmeaSentence
	{
		/// <summary>
		/// The DGPS age and station words stay empty while the age is zero, that is while no
		/// differential GPS is in effect.
		/// </summary>
		public GpggaSentence(
			DateTime utcDateTime,
			Position position,
			FixQuality fixQuality,
			int fixedSatelliteCount,
			DilutionOfPrecision horizontalDilutionOfPrecision,
			Distance altitude,
			Distance geoidalSeparation,
			TimeSpan differentialGpsAge,
			int differentialGpsStationId
			)
		{
			StringBuilder sb = new StringBuilder("$GPGGA,");
			AppendTime(sb, utcDateTime);
			sb.Append(",");
			AppendPosition(sb, RoundToNmea(position));
			sb.Append(",");
			switch (fixQuality)
			{
				case FixQuality.GpsFix:
					sb.Append("1");
					break;
				case FixQuality.DifferentialGpsFix:
					sb.Append("2");
					break;
				case FixQuality.Estimated:
					sb.Append("6");
					break;
				default:
					sb.Append("0");
					break;
			}
			sb.Append(",");
			sb.Append(fixedSatelliteCount.ToString(NmeaCultureInfo).PadLeft(2, '0'));
			sb.Append(",");
			sb.Append(horizontalDilutionOfPrecision.Value.ToString("0.0", NmeaCultureInfo));
			sb.Append(",");
			sb.Append(altitude.ToMeters().ToString("v.v", NmeaCultureInfo));
			sb.Append(",M,");
			sb.Append(geoidalSeparation.ToMeters().ToString("v.v", NmeaCultureInfo));
			sb.Append(",M,");
			if (differentialGpsAge > TimeSpan.Zero)
			{
				sb.Append(differentialGpsAge.TotalSeconds.ToString("0.0", NmeaCultureInfo));
				sb.Append(",");
				sb.Append(differentialGpsStationId.ToString(NmeaCultureInfo).PadLeft(4, '0'));
			}
			else
			{
				sb.Append(",");
			}
			SetSentence(sb.ToString());
			SetChecksum();
		}
	}
}
