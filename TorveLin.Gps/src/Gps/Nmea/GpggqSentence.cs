using System;
using System.Text;

namespace TorveLin.Gps.Nmea
{
	/// <summary>
	/// Represents a proprietary GGQ sentence.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	public sealed class GpggqSentence: NmeaSentence
	{
		#region Instance members
		private DateTime pUtcDateTime;
		private Position pPosition;
		private FixQuality pFixQuality;
		private int pFixedSatelliteCount;
		private DilutionOfPrecision pMeanDilutionOfPrecision;
		private Distance pAltitude;

		/// <summary>
		/// Create a new instance of GpggqSentence.
		/// </summary>
		/// <param name="sentence">A string containing the entire sentence to parse.</param>
		public GpggqSentence(
			string sentence
		): base(
			sentence
		)
		{
			// An invalid sentence is not parsed unless partial parsing is allowed. Every field
			// then takes its empty or minimum value, and the satellite count keeps its default of
			// zero.
			if(!IsValid && !NmeaSentence.IsPartialSentenceParsingAllowed)
			{
				pUtcDateTime = DateTime.MinValue;
				pPosition = TorveLin.Position.Empty;
				pFixQuality = FixQuality.NoFix;
				pMeanDilutionOfPrecision = DilutionOfPrecision.Maximum;
				pAltitude = Distance.Empty;

				return;
			}

			// Any parse failure, including a date or time out of range, is rethrown as an
			// NmeaSentenceException with the original error inside.
			try
			{
				// Parse the UTC time of fix (if given).
				if(WordCount > 2 && Words[1].Length > 0 && Words[2].Length > 0)
				{
					// GPGGQ: ...,142210.000,072103...
					int month = int.Parse(Words[2].Substring(0, 2), NmeaCultureInfo);
					// The date word is read as month, day and two-digit year: "072103" gives 7, 21
					// and 2003, since 2000 is always added to the year.
					int day = int.Parse(Words[2].Substring(2, 2), NmeaCultureInfo);
					int year = int.Parse(Words[2].Substring(4, 2), NmeaCultureInfo) + 2000;
					int hour = int.Parse(Words[1].Substring(0, 2), NmeaCultureInfo);
					int minute = int.Parse(Words[1].Substring(2, 2), NmeaCultureInfo);
					// Seconds keep their fraction: "142210.5" gives 14:22:10 with 500 milliseconds
					// taken from the remainder.
					float flSeconds = float.Parse(Words[1].Substring(4), NmeaCultureInfo);
					int seconds = NmeaSentence.Truncate(flSeconds) % 60;
					int milliseconds =
						Convert.ToInt32((flSeconds - seconds)*1000.0);
					pUtcDateTime = new DateTime(year, month, day, hour, minute, seconds, milliseconds, DateTimeKind.Utc);
				}
				else
				{
					pUtcDateTime = DateTime.MinValue;
				}

				// Parse the position (if given).
				if(WordCount > 6 &&
					Words[3].Length > 0 &&
					Words[4].Length > 0 &&
					Words[5].Length > 0 &&
					Words[6].Length > 0)
				{
					// GPGGQ: ...,4124.8963,N,08151.6838,W,...
					//		  ...,5106.9792,S,11402.3003,E,...
					Position p = new Position(
						new Latitude(
							int.Parse(Words[3].Substring(0, 2), NmeaCultureInfo),
							double.Parse(Words[3].Substring(2), NmeaCultureInfo),
							(Words[4] == "N")? LatitudeHemisphere.North: LatitudeHemisphere.South),
						new Longitude(
							int.Parse(Words[5].Substring(0, 3), NmeaCultureInfo),
							double.Parse(Words[5].Substring(3), NmeaCultureInfo),
							(Words[6] == "E")? LongitudeHemisphere.East: LongitudeHemisphere.West)
					);
					// Latitude takes two degree digits and longitude three, the rest being
					// minutes, so "4124.8963" is 41 degrees 24.8963 minutes. Any hemisphere other
					// than "N" or "E" counts as South or West.
					pPosition = p;
				}
				else
				{
					pPosition = Position.Empty;
				}

				// Parse the fix quality (if given).
				if(WordCount > 7 && Words[7].Length > 0)
				{
					// GPGGQ: ...,1,...
					switch(int.Parse(Words[7], NmeaCultureInfo))
					{
						case 0:
							pFixQuality = TorveLin.Gps.FixQuality.NoFix;
							break;
						case 1:
							pFixQuality = TorveLin.Gps.FixQuality.NavigationFixNoRealtimePosition;
							break;
						case 2:
							pFixQuality = TorveLin.Gps.FixQuality.RealTimePositionAmbiguitiesNotFixed;
							break;
						case 3:
							pFixQuality = TorveLin.Gps.FixQuality.RealTimePositionAmbiguitiesFixed;
							break;
					}
				}
				else
				{
					// We assume no fix if the quality is not given.
					pFixQuality = TorveLin.Gps.FixQuality.NoFix;
				}

				// Parse the number of satellite's being tracked (if given).
				if(WordCount > 8 && Words[8].Length > 0)
				{
					// GPGGQ: ...,08...
					pFixedSatelliteCount = int.Parse(Words[8], NmeaCultureInfo);
				}
				else
				{
					pFixedSatelliteCount = 0;
				}

				// Parse the dilution of precision (if given).
				if(WordCount > 9 && Words[9].Length > 0)
				{
					// GPGGQ: ...,9.5,...
					pMeanDilutionOfPrecision = new DilutionOfPrecision(double.Parse(Words[9], NmeaCultureInfo));
				}
				else
				{
					pMeanDilutionOfPrecision = DilutionOfPrecision.Maximum;
				}
				
				// Parse to altitude (if given).
				if(WordCount > 10 && Words[10].Length > 0)
				{
					// GPGGQ: ...,9822.4,M,...
					pAltitude = new Distance(double.Parse(Words[10], NmeaCultureInfo), DistanceUnit.Meters).ToLocalUnitType();
				}
				else
				{
					pAltitude = Distance.Empty;
				}
			}
			catch(Exception exception)
			{
				throw new NmeaSentenceException(
					this,
					"A $GPGGQ sentence contained unrecognizable data.",
					exception
				);
			}
		}

		/// <summary>
		/// Create a new instance of the GpggqSentence class.
		/// </summary>
		/// <param name="bytes">An array of bytes containing the entire sentence to parse.</param>
		public GpggqSentence(
			byte[] bytes
		): this(
			System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length)
		)
		{}

		/// <summary>
		/// Create a new instance of GpggqSentence.
		/// </summary>
		public GpggqSentence(
			DateTime utcDateTime,
			Position position,
			FixQuality fixQuality,
			int fixedSatelliteCount,
			DilutionOfPrecision meanDilutionOfPrecision,
			Distance altitude
		)
		{
			pUtcDateTime = utcDateTime;
			// Position goes through RoundToNmea before it is stored, so the Position property can
			// differ from the argument.
			pPosition = NmeaSentence.RoundToNmea(position);
			pFixQuality = fixQuality;
			pFixedSatelliteCount = fixedSatelliteCount;
			pMeanDilutionOfPrecision = meanDilutionOfPrecision;
			pAltitude = altitude;

			StringBuilder values = new StringBuilder();
			values.Append("$GPGGQ,");
			// Time is written as HHMMSS.sss from the properties, so 14:22:10.5 becomes
			// "142210.500".
			values.Append(UtcDateTime.Hour.ToString(NmeaCultureInfo).PadLeft(2, '0'));
			values.Append(UtcDateTime.Minute.ToString(NmeaCultureInfo).PadLeft(2, '0'));
			values.Append(UtcDateTime.Second.ToString(NmeaCultureInfo).PadLeft(2, '0'));
			values.Append(".");
			values.Append(UtcDateTime.Millisecond.ToString(NmeaCultureInfo).PadLeft(3, '0'));
			values.Append(",");
			values.Append(UtcDateTime.ToString("MMddyy", NmeaCultureInfo));
			values.Append(",");
			// With MaximumPrecisionDigits at 4 the format is "hhmm.mmmm". The sign is stripped
			// because the hemisphere letter follows as its own field.
			values.Append(Position.Latitude.ToString("hhmm." + "".PadLeft(MaximumPrecisionDigits, 'm'), NmeaCultureInfo).Replace("-", ""));
			values.Append(",");
			values.Append(Position.Latitude.ToString("i"));
			values.Append(",");
			// Three degree digits, matching the three the parser reads for longitude.
			values.Append(Position.Longitude.ToString("hhhmm." + "".PadLeft(MaximumPrecisionDigits, 'm'), NmeaCultureInfo).Replace("-", ""));
			values.Append(",");
			values.Append(Position.Longitude.ToString("i"));
			values.Append(",");
			switch(pFixQuality)
			{
				case FixQuality.NoFix:
					values.Append("0");
					break;
				case FixQuality.NavigationFixNoRealtimePosition:
					values.Append("1");
					break;
				case FixQuality.RealTimePositionAmbiguitiesNotFixed:
					values.Append("2");
					break;
				case FixQuality.RealTimePositionAmbiguitiesFixed:
					values.Append("3");
					break;
				// Any other fix quality is written as 0, the same as NoFix.
				default:
					values.Append("0");
					break;
			}
			values.Append(",");
			// Padded to two digits, so 8 satellites become "08".
			values.Append(FixedSatelliteCount.ToString(NmeaCultureInfo).PadLeft(2, '0'));
			values.Append(",");
			values.Append(MeanDilutionOfPrecision.Value.ToString("#.#", NmeaCultureInfo));
			values.Append(",");
			// Parsed altitude is stored in the local unit type, so it is converted back to metres
			// here to match the trailing "M".
			values.Append(Altitude.ToMeters().ToString("v.v", NmeaCultureInfo));
			values.Append(",M");
			
			SetSentence(values.ToString());
			// Runs after SetSentence, once the full text is in place.
			SetChecksum();
		}

		/// <summary>
		/// Get's the time in coordinated universal time (UTC) this sentence was generated.
		/// </summary>
		public DateTime UtcDateTime
		{
			get{return pUtcDateTime;}
		}

		/// <summary>
		/// Get's the position where this sentence was generated.
		/// </summary>
		public Position Position
		{
			get{return pPosition;}
		}
		
		/// <summary>
		/// Get's the current fix quality.
		/// </summary>
		public FixQuality FixQuality
		{
			get{return pFixQuality;}
		}

		/// <summary>
		/// Get's the number of satellites being tracked to obtain the GPS fix.
		/// </summary>
		public int FixedSatelliteCount
		{
			get{return pFixedSatelliteCount;}
		}

		/// <summary>
		/// Get's a value indicating whether or not a GPS fix was obtained.
		/// </summary>
		public bool IsFixObtained
		{
			get
			{
				return pFixQuality == FixQuality.DifferentialGpsFix ||
					pFixQuality == FixQuality.GpsFix ||
					pFixQuality == FixQuality.NavigationFixNoRealtimePosition ||
					pFixQuality == FixQuality.RealTimePositionAmbiguitiesFixed ||
					pFixQuality == FixQuality.RealTimePositionAmbiguitiesNotFixed;
			}
		}
		/// <summary>
		/// Get's the mean dilution of precision.
		/// </summary>
		public DilutionOfPrecision MeanDilutionOfPrecision
		{
			get{return pMeanDilutionOfPrecision;}
		}
		/// <summary>
		/// Get's the altitude.
		/// </summary>
		public Distance Altitude
		{
			get{return pAltitude;}
		}
		#endregion

		#region Class members
		/// <summary>
		/// Get's the maximum digits of precision the sentence supports.
		/// </summary>
		public static int MaximumPrecisionDigits = 4;

		/// <summary>
		/// Get's a value indicating whether this $GPGGQ sentence is supported.
		/// </summary>
		public override bool IsSupported
		{
			get{return true;}
		}
		#endregion
	}
}
