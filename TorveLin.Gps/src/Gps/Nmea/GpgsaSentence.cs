using System;
using System.Text;

namespace TorveLin.Gps.Nmea
{
	/// <summary>
	/// Builds a $GPGSA sentence: fix mode and method, the satellites used in the fix (twelve
	/// words, the unused ones empty) and the mean, horizontal and vertical dilution of precision.
	/// </summary>
	public sealed class GpgsaSentence : NmeaSentence
	{
		private const int SatelliteWords = 12;

		public GpgsaSentence(
			FixMode fixMode,
			FixMethod fixMethod,
			SatelliteCollection fixedSatellites,
			DilutionOfPrecision meanDilutionOfPrecision,
			DilutionOfPrecision horizontalDilutionOfPrecision,
			DilutionOfPrecision verticalDilutionOfPrecision
			)
		{
			StringBuilder sb = new StringBuilder("$GPGSA,");
			sb.Append(fixMode == FixMode.Automatic ? "A" : "M");
			sb.Append(",");
			switch (fixMethod)
			{
				case FixMethod.Fix2D:
					sb.Append("2");
					break;
				case FixMethod.Fix3D:
					sb.Append("3");
					break;
				default:
					sb.Append("1");
					break;
			}
			for (int index = 0; index < SatelliteWords; index++)
			{
				sb.Append(",");
				if (index < fixedSatellites.Count)
					sb.Append(fixedSatellites[index].PseudorandomNumber.ToString(NmeaCultureInfo).PadLeft(2, '0'));
			}
			sb.Append(",");
			sb.Append(meanDilutionOfPrecision.Value.ToString("0.0", NmeaCultureInfo));
			sb.Append(",");
			sb.Append(horizontalDilutionOfPrecision.Value.ToString("0.0", NmeaCultureInfo));
			sb.Append(",");
			sb.Append(verticalDilutionOfPrecision.Value.ToString("0.0", NmeaCultureInfo));
			SetSentence(sb.ToString());
			SetChecksum();
		}
	}
}
