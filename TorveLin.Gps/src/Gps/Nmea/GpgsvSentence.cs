using System;
using System.Text;

namespace TorveLin.Gps.Nmea
{
	/// <summary>
	/// Builds the $GPGSV sentences that describe the satellites in view, four to a sentence:
	/// pseudorandom number, elevation, azimuth and signal-to-noise ratio of each.
	/// </summary>
	public sealed class GpgsvSentence : NmeaSentence
	{
		private const int SatellitesPerSentence = 4;

		private GpgsvSentence(int sentenceCount, int sentenceNumber, SatelliteCollection satellites)
		{
			StringBuilder sb = new StringBuilder("$GPGSV,");
			sb.Append(sentenceCount.ToString(NmeaCultureInfo));
			sb.Append(",");
			sb.Append(sentenceNumber.ToString(NmeaCultureInfo));
			sb.Append(",");
			sb.Append(satellites.Count.ToString(NmeaCultureInfo).PadLeft(2, '0'));
			int first = (sentenceNumber - 1) * SatellitesPerSentence;
			for (int index = first; index < first + SatellitesPerSentence && index < satellites.Count; index++)
			{
				Satellite satellite = satellites[index];
				sb.Append(",");
				sb.Append(satellite.PseudorandomNumber.ToString(NmeaCultureInfo).PadLeft(2, '0'));
				sb.Append(",");
				sb.Append(satellite.Elevation.ToString(NmeaCultureInfo).PadLeft(2, '0'));
				sb.Append(",");
				sb.Append(((int)Math.Round(satellite.Azimuth.DecimalDegrees) % 360).ToString(NmeaCultureInfo).PadLeft(3, '0'));
				sb.Append(",");
				sb.Append(satellite.SignalToNoiseRatio.Value.ToString(NmeaCultureInfo).PadLeft(2, '0'));
			}
			SetSentence(sb.ToString());
			SetChecksum();
		}

		/// <summary>
		/// The sentences for the satellites, in order; one sentence when there are none.
		/// </summary>
		public static GpgsvSentence[] FromSatellites(SatelliteCollection satellites)
		{
			lock (satellites.SyncRoot)
			{
				int count = Math.Max(1, (satellites.Count + SatellitesPerSentence - 1) / SatellitesPerSentence);
				GpgsvSentence[] result = new GpgsvSentence[count];
				for (int index = 0; index < count; index++)
					result[index] = new GpgsvSentence(count, index + 1, satellites);
				return result;
			}
		}
	}
}
