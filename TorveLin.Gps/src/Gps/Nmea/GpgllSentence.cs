using System;
using System.Text;

namespace TorveLin.Gps.Nmea
{
	/// <summary>
	/// Builds a $GPGLL sentence: position, UTC time and whether the data is valid.
	/// </summary>
	public sealed class GpgllSentence : NmeaSentence
	{
		public GpgllSentence(Position position, DateTime utcDateTime, bool isFixed)
		{
			StringBuilder sb = new StringBuilder("$GPGLL,");
			AppendPosition(sb, RoundToNmea(position));
			sb.Append(",");
			AppendTime(sb, utcDateTime);
			sb.Append(",");
			sb.Append(isFixed ? "A" : "V");
			SetSentence(sb.ToString());
			SetChecksum();
		}
	}
}
