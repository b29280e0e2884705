using System;
using System.Text;

namespace TorveLin.Gps.Nmea
{
    /// <summary>
    /// Represents a $GPGGK NMEA 0183 Sentence that contains Date and Time, Position, Fix Quality, Fixed Satellite Count, Mean Dilution of Precision, and Antenna Height.  This class cannot be inherited.
    /// </summary>
    public sealed class GpggkSentence : NmeaSentence
    {
        DateTime pUtcDateTime;
        Position pPosition;
        FixQuality pFixQuality;
        int pFixedSatelliteCount;
        DilutionOfPrecision pMeanDilutionOfPrecision;
        Distance pAltitudeAboveEllipsoid;

        /// <summary>
        /// Parses a $GPGGK NMEA 0183 Sentence to create a GpggkSentence item.
        /// </summary>
        /// <param name="sentence">Specifies the sentence to parse.</param>
        public GpggkSentence(string sentence)
            : base(sentence)
        {
            // An invalid sentence is parsed only when partial parsing is allowed. Otherwise every
            // property gets its empty value, and FixedSatelliteCount keeps its default of zero.
            if (((!(this.IsValid)) && (!(NmeaSentence.IsPartialSentenceParsingAllowed))))
            {
                this.pUtcDateTime = DateTime.MinValue;
                this.pPosition = TorveLin.Position.Empty;
                this.pFixQuality = FixQuality.NoFix;
                this.pMeanDilutionOfPrecision = DilutionOfPrecision.Maximum;
                this.pAltitudeAboveEllipsoid = Distance.Empty;
                return;
            }
            try
            {
                // Word 1 holds the time as hhmmss.sss and word 2 holds the date as two-digit
                // month, day and year. Both must be non-empty, or the time stays at
                // DateTime.MinValue.
                if (((this.WordCount > 2) && ((this.Words[1].Length > 0) && (this.Words[2].Length > 0))))
                {
                    int month = Convert.ToInt32(this.Words[2].Substring(0, 2), NmeaSentence.NmeaCultureInfo);
                    int day = Convert.ToInt32(this.Words[2].Substring(2, 2), NmeaSentence.NmeaCultureInfo);
                    // Two-digit years map to 2000 through 2099.
                    int year = (Convert.ToInt32(this.Words[2].Substring(4, 2), NmeaSentence.NmeaCultureInfo) + 2000);
                    int hour = Convert.ToInt32(this.Words[1].Substring(0, 2), NmeaSentence.NmeaCultureInfo);
                    int minute = Convert.ToInt32(this.Words[1].Substring(2, 2), NmeaSentence.NmeaCultureInfo);
                    // Seconds keep their fraction. For a time word of 123456.789, the hour is 12
                    // and the minute is 34, and 56.789 splits into 56 seconds and 789 milliseconds
                    // after rounding.
                    float flSeconds = float.Parse(this.Words[1].Substring(4), NmeaSentence.NmeaCultureInfo);
                    int seconds = (NmeaSentence.Truncate(flSeconds) % 60);
                    int milliseconds = Convert.ToInt32(((flSeconds - seconds) * 1000d));
                    this.pUtcDateTime = new DateTime(year, month, day, hour, minute, seconds, milliseconds, DateTimeKind.Utc);
                }
                else
                {
                    this.pUtcDateTime = DateTime.MinValue;
                }
                // Latitude is ddmm.mmmm with two degree digits, and longitude is dddmm.mmmm with
                // three, and all four words must be non-empty. Any hemisphere other than N counts
                // as South, and any other than E counts as West.
                if (((this.WordCount > 6) && ((this.Words[3].Length > 0) && ((this.Words[4].Length > 0) && ((this.Words[5].Length > 0) && (this.Words[6].Length > 0))))))
                {
                    this.pPosition = new Position(new Latitude(int.Parse(this.Words[3].Substring(0, 2), NmeaSentence.NmeaCultureInfo), double.Parse(this.Words[3].Substring(2), NmeaSentence.NmeaCultureInfo), ((this.Words[4] == "N") ? LatitudeHemisphere.North : LatitudeHemisphere.South)), new Longitude(int.Parse(this.Words[5].Substring(0, 3), NmeaSentence.NmeaCultureInfo), double.Parse(this.Words[5].Substring(3), NmeaSentence.NmeaCultureInfo), ((this.Words[6] == "E") ? LongitudeHemisphere.East : LongitudeHemisphere.West)));
                }
                else
                {
                    this.pPosition = TorveLin.Position.Empty;
                }
                // Codes outside 0 to 3 leave the fix quality at the field's default value.
                if (((this.WordCount > 7) && (this.Words[7].Length > 0)))
                {
                    switch (Convert.ToInt32(this.Words[7], NmeaSentence.NmeaCultureInfo))
                    {
                        case 0:
                            this.pFixQuality = FixQuality.NoFix;
                            break;
                        case 1:
                            this.pFixQuality = FixQuality.NavigationFixNoRealtimePosition;
                            break;
                        case 2:
                            this.pFixQuality = FixQuality.RealTimePositionAmbiguitiesNotFixed;
                            break;
                        case 3:
                            this.pFixQuality = FixQuality.RealTimePositionAmbiguitiesFixed;
                            break;
                    }
                }
                else
                {
                    this.pFixQuality = FixQuality.NoFix;
                }
                if (((this.WordCount > 8) && (this.Words[8].Length > 0)))
                {
                    this.pFixedSatelliteCount = int.Parse(this.Words[8], NmeaSentence.NmeaCultureInfo);
                }
                else
                {
                    this.pFixedSatelliteCount = 0;
                }
                // A missing dilution of precision is treated as the worst value, Maximum.
                if (((this.WordCount > 9) && (this.Words[9].Length > 0)))
                {
                    this.pMeanDilutionOfPrecision = new DilutionOfPrecision(double.Parse(this.Words[9], NmeaSentence.NmeaCultureInfo));
                }
                else
                {
                    this.pMeanDilutionOfPrecision = DilutionOfPrecision.Maximum;
                }
                if (((this.WordCount > 10) && (this.Words[10].Length > 0)))
                {
                    // The word is "EHT" followed by the meters, converted to the local unit type.
                    this.pAltitudeAboveEllipsoid = (new Distance(double.Parse(this.Words[10].Substring(3), NmeaSentence.NmeaCultureInfo), DistanceUnit.Meters).ToLocalUnitType());
                }
                else
                {
                    this.pAltitudeAboveEllipsoid = Distance.Empty;
                }
            }
            catch (Exception exception)
            {
                // Any parsing failure, such as a short field or non-numeric text, is wrapped so
                // callers see one exception type, with the cause as the inner exception.
                throw new NmeaSentenceException(this, "A $GPGGK sentence contained unrecognizable data.", exception);
            }
        }

        /// <summary>
        /// Parses a $GPGGK NMEA 0183 Sentence received as a byte array to create a GpggkSentence item.
        /// </summary>
        /// <param name="bytes">Specifies the sentence to parse in the form of a Byte array.</param>
        public GpggkSentence(byte[] bytes)
            : this(Encoding.ASCII.GetString(bytes, 0, bytes.Length))
        {
        }

        /// <summary>
        /// Creates a $GPGGK NMEA 0183 Sentence using the specified Date and Time, Position, Fix Quality, Fixed Satellite Count, Mean Dilution of Precision, and Antenna Height.
        /// </summary>
        /// <param name="utcDateTime">Specifies the UTC date and time at which this position data was taken.</param>
        /// <param name="position">Specifies the Position at which this position data was taken.</param>
        /// <param name="fixQuality">Specifies the FixQuality of this position data.</param>
        /// <param name="fixedSatelliteCount">Specifies the number of satellites used to obtain this position data.</param>
        /// <param name="meanDilutionOfPrecision">Specifies the average DilutionOfPrecision calculated while this position data was taken.</param>
        /// <param name="altitudeAboveEllipsoid">Specifies the height of the antenna from which this position data was taken.</param>
        public GpggkSentence(DateTime utcDateTime, Position position, FixQuality fixQuality, int fixedSatelliteCount, DilutionOfPrecision meanDilutionOfPrecision, Distance altitudeAboveEllipsoid)
        {
            this.pUtcDateTime = utcDateTime;
            // The position is stored rounded, and the text below is built from the stored
            // properties rather than the arguments, so the sentence text and the properties agree.
            this.pPosition = NmeaSentence.RoundToNmea(position);
            this.pFixQuality = fixQuality;
            this.pFixedSatelliteCount = fixedSatelliteCount;
            this.pMeanDilutionOfPrecision = meanDilutionOfPrecision;
            this.pAltitudeAboveEllipsoid = altitudeAboveEllipsoid;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("$GPGGK,");
            // The time of day is written as hhmmss.sss with zero padding, then the date as mmddyy.
            builder.Append(this.UtcDateTime.Hour.ToString(NmeaSentence.NmeaCultureInfo).PadLeft(2, '0'));
            builder.Append(this.UtcDateTime.Minute.ToString(NmeaSentence.NmeaCultureInfo).PadLeft(2, '0'));
            builder.Append(this.UtcDateTime.Second.ToString(NmeaSentence.NmeaCultureInfo).PadLeft(2, '0'));
            builder.Append(".");
            builder.Append(this.UtcDateTime.Millisecond.ToString(NmeaSentence.NmeaCultureInfo).PadLeft(3, '0'));
            builder.Append(",");
            builder.Append(this.UtcDateTime.ToString("MMddyy", NmeaSentence.NmeaCultureInfo));
            builder.Append(",");
            // This writes degrees, then minutes with MaximumPrecisionDigits decimals (four by
            // default). The sign is stripped because the hemisphere goes in the next word.
            builder.Append(this.Position.Latitude.ToString(("hhmm." + "".PadLeft(GpggkSentence.MaximumPrecisionDigits, 'm')), NmeaSentence.NmeaCultureInfo).Replace("-", ""));
            builder.Append(",");
            builder.Append(this.Position.Latitude.ToString("i"));
            builder.Append(",");
            builder.Append(this.Position.Longitude.ToString(("hhhmm." + "".PadLeft(GpggkSentence.MaximumPrecisionDigits, 'm')), NmeaSentence.NmeaCultureInfo).Replace("-", ""));
            builder.Append(",");
            builder.Append(this.Position.Longitude.ToString("i"));
            builder.Append(",");
            // A fix quality other than these four leaves the field empty.
            switch (this.FixQuality)
            {
                case FixQuality.NoFix:
                    {
                        builder.Append("0");
                        break;
                    }
                case FixQuality.NavigationFixNoRealtimePosition:
                    {
                        builder.Append("1");
                        break;
                    }
                case FixQuality.RealTimePositionAmbiguitiesNotFixed:
                    {
                        builder.Append("2");
                        break;
                    }
                case FixQuality.RealTimePositionAmbiguitiesFixed:
                    {
                        builder.Append("3");
                        break;
                    }
            }
            builder.Append(",");
            builder.Append(this.FixedSatelliteCount);
            builder.Append(",");
            // This is written with at most one decimal, so 2.46 becomes 2.5.
            builder.Append(this.MeanDilutionOfPrecision.Value.ToString("#.#", NmeaSentence.NmeaCultureInfo));
            builder.Append(",");
            builder.Append("EHT");
            // Altitude is always written in meters, whatever unit it was given in, and is followed
            // by the unit word M.
            builder.Append(this.AltitudeAboveEllipsoid.ToMeters().ToString("v.v", NmeaSentence.NmeaCultureInfo));
            builder.Append(",M");
            this.SetSentence(builder.ToString());
            this.SetChecksum();
        }

        /// <summary>
        /// Gets the height of the antenna with respect to the WGS-84 ellipsoid when these measurements were obtained.
        /// </summary>
        public Distance AltitudeAboveEllipsoid
        {
            get
            {
                return this.pAltitudeAboveEllipsoid;
            }
        }

        /// <summary>
        /// Gets the UTC date and time at which these measurements were obtained.
        /// </summary>
        public DateTime UtcDateTime
        {
            get
            {
                return this.pUtcDateTime;
            }
        }

        /// <summary>
        /// Gets the Position at which these measurements were obtained.
        /// </summary>
        public Position Position
        {
            get
            {
                return this.pPosition;
            }
        }

        /// <summary>
        /// Gets the FixQuality of this position and time data.
        /// </summary>
        /// <remarks>This option is informational only, used to verify that the unit got a position fix while taking these measurements.</remarks>
        public FixQuality FixQuality
        {
            get
            {
                return this.pFixQuality;
            }
        }

        /// <summary>
        /// Gets the number of satellites used in the calculation of this position and time data.
        /// </summary>
        /// <remarks>This option is informational only.</remarks>
        public int FixedSatelliteCount
        {
            get
            {
                return this.pFixedSatelliteCount;
            }
        }

        /// <summary>
        /// Gets the DilutionOfPrecision of the measurements at the time of these measurements.
        /// </summary>
        public DilutionOfPrecision MeanDilutionOfPrecision
        {
            get
            {
                return this.pMeanDilutionOfPrecision;
            }
        }

        /// <summary>
        /// Gets whether the fix quality of this sentence indicates that a position fix was obtained.
        /// </summary>
        public bool IsFixObtained
        {
            get
            {
                // The parser only yields NoFix and the codes 1 to 3, and each of the codes 1 to 3
                // is a fix.
                return (((this.pFixQuality == FixQuality.DifferentialGpsFix) || (this.pFixQuality == FixQuality.GpsFix)) || (this.pFixQuality == FixQuality.NavigationFixNoRealtimePosition) || ((this.pFixQuality == FixQuality.RealTimePositionAmbiguitiesFixed) || (this.pFixQuality == FixQuality.RealTimePositionAmbiguitiesNotFixed)));
            }
        }

        /// <summary>
        /// Parses a $GPGGK NMEA 0183 Sentence to create a GpggkSentence item.
        /// </summary>
        /// <param name="sentence">Specifies the sentence to parse.</param>
        /// <returns>Returns a GpggkSentence parsed from the specified sentence.</returns>
        public static new GpggkSentence Parse(string sentence)
        {
            return new GpggkSentence(sentence);
        }

        /// <summary>
        /// Specifies the number of decimal places of precision to represent Latitude and Longitude with during string conversion.
        /// </summary>
        public new static int MaximumPrecisionDigits = 4;
        /// <summary>
        /// Represents a GpggkSentence the contains invalid information.  This field is read-only.
        /// </summary>
        public static readonly GpggkSentence Empty = new GpggkSentence(DateTime.UtcNow, Position.Empty, FixQuality.NoFix, 0, DilutionOfPrecision.Maximum, Distance.Empty);

        /// <summary>
        /// Gets whether this sentence type is supported by this computer.  This read-only property should always return True.
        /// </summary>
        public override bool IsSupported
        {
            get
            {
                return true;
            }
        }
    }
}
