/*
 * Exercises the NMEA sentence types and the geodesy values they carry. Each GPRMC, GPGGK and GPGGQ
 * sentence is read from both text and ASCII bytes, then checked field by field, including the
 * empty values handed back when the checksum fails and the exception thrown for an unreadable
 * field. Composed sentences are turned back into text or bytes and parsed again under a culture
 * whose decimal separator is a comma. The remaining tests check angle formats, unit conversions,
 * travel and bearings on the sphere, and rectangles that cross the antimeridian.
 */
using System;
using System.Globalization;
using System.Text;
using TorveLin;
using TorveLin.Gps;
using TorveLin.Gps.Nmea;
using Xunit;

namespace TorveLin.Tests
{
    public class NmeaTests
    {
        /// <summary>
        /// A well-formed RMC sentence shared by several tests; the checksum test swaps its checksum
        /// for a different one to break it.
        /// </summary>
        private const string Rmc = "$GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,181226,003.1,W*6B";

        /// <summary>
        /// Builds a position from signed decimal degrees: the sign picks the hemisphere and the
        /// magnitude is passed unsigned. Latitude goes in as zero degrees with all of it as
        /// minutes, so -33.8688197 becomes Latitude(0, 2032.129182, South); longitude uses the
        /// decimal-degree constructor.
        /// </summary>
        private static Position At(double latitude, double longitude)
        {
            return new Position(
                new Latitude(0, Math.Abs(latitude) * 60, latitude < 0 ? LatitudeHemisphere.South : LatitudeHemisphere.North),
                new Longitude(Math.Abs(longitude), longitude < 0 ? LongitudeHemisphere.West : LongitudeHemisphere.East));
        }

        [Fact]
        public void GprmcParsesTextAndBytes()
        {
            // Both constructors must yield the same fields, so every assertion runs once for the
            // string and once for its bytes.
            foreach (GprmcSentence rmc in new[] { new GprmcSentence(Rmc), new GprmcSentence(Encoding.ASCII.GetBytes(Rmc)) })
            {
                Assert.True(rmc.IsValid);
                // The hhmmss time and the date field combine into one UTC value; in RMC the date
                // is read day first, then month, then two-digit year.
                Assert.Equal(new DateTime(2026, 12, 18, 12, 35, 19, DateTimeKind.Utc), rmc.UtcDateTime);
                Assert.True(rmc.IsFixObtained);
                // "4807.038" is degrees followed by minutes: 48 + 7.038 / 60.
                Assert.Equal(48 + 7.038 / 60, rmc.Position.Latitude.DecimalDegrees, 9);
                Assert.Equal(11 + 31.0 / 60, rmc.Position.Longitude.DecimalDegrees, 9);
                Assert.Equal(22.4, rmc.Speed.ToKnots().Value, 9);
                Assert.Equal(84.4, rmc.Bearing.DecimalDegrees, 9);
                // The variation 003.1 with hemisphere W is reported as the negative angle -3.1,
                // while the hemisphere stays available on its own.
                Assert.Equal(-3.1, rmc.MagneticVariation.DecimalDegrees, 9);
                Assert.Equal(LongitudeHemisphere.West, rmc.MagneticVariation.Hemisphere);
            }
        }

        [Fact]
        public void GpggkParsesHeightAndEmptySatelliteCount()
        {
            // In GGK the date field comes month first, so 041006 yields month 4, day 10. The
            // quality field 3 reads as RealTimePositionAmbiguitiesFixed, and the height carries an
            // EHT prefix before the number.
            GpggkSentence ggk = new GpggkSentence("$GPGGK,113616.00,041006,4724.5248557,N,00937.1063064,E,3,12,1.7,EHT1123.456,M*72");
            Assert.True(ggk.IsValid);
            Assert.Equal(new DateTime(2006, 4, 10, 11, 36, 16, DateTimeKind.Utc), ggk.UtcDateTime);
            Assert.Equal(47 + 24.5248557 / 60, ggk.Position.Latitude.DecimalDegrees, 9);
            Assert.Equal(FixQuality.RealTimePositionAmbiguitiesFixed, ggk.FixQuality);
            Assert.True(ggk.IsFixObtained);
            Assert.Equal(12, ggk.FixedSatelliteCount);
            Assert.Equal(1.7, ggk.MeanDilutionOfPrecision.Value);
            Assert.Equal(1123.456, ggk.AltitudeAboveEllipsoid.ToMeters().Value, 6);

            // The same sentence with an empty satellite field and its own checksum: the count
            // reads as 0 and the fields after it keep their positions.
            GpggkSentence noCount = new GpggkSentence(Encoding.ASCII.GetBytes("$GPGGK,113616.00,041006,4724.5248557,N,00937.1063064,E,3,,1.7,EHT1123.456,M*71"));
            Assert.Equal(0, noCount.FixedSatelliteCount);
            Assert.Equal(1.7, noCount.MeanDilutionOfPrecision.Value);
        }

        [Fact]
        public void GpggqParsesTextAndBytes()
        {
            const string text = "$GPGGQ,142210.500,072103,4124.8963,N,08151.6838,W,2,08,9.5,9822.4,M*1A";
            // The time 142210.500 carries milliseconds into the DateTime, and a W longitude comes
            // back negative.
            foreach (GpggqSentence ggq in new[] { new GpggqSentence(text), new GpggqSentence(Encoding.ASCII.GetBytes(text)) })
            {
                Assert.Equal(new DateTime(2003, 7, 21, 14, 22, 10, 500, DateTimeKind.Utc), ggq.UtcDateTime);
                Assert.Equal(-(81 + 51.6838 / 60), ggq.Position.Longitude.DecimalDegrees, 9);
                Assert.Equal(FixQuality.RealTimePositionAmbiguitiesNotFixed, ggq.FixQuality);
                Assert.Equal(8, ggq.FixedSatelliteCount);
                Assert.Equal(9.5, ggq.MeanDilutionOfPrecision.Value);
                Assert.Equal(9822.4, ggq.Altitude.ToMeters().Value, 6);
            }
        }

        [Fact]
        public void AWrongChecksumGivesTheEmptyValues()
        {
            // Changing only the checksum makes the whole sentence invalid, and every parsed
            // property falls back to its empty value rather than the data in the fields.
            GprmcSentence rmc = new GprmcSentence(Rmc.Replace("*6B", "*6C"));
            Assert.False(rmc.IsValid);
            Assert.Equal(DateTime.MinValue, rmc.UtcDateTime);
            Assert.True(rmc.Position.IsEmpty);
            Assert.Equal(Speed.Empty, rmc.Speed);
            // A sentence cut before its "*" and checksum counts as invalid too.
            Assert.False(new NmeaSentence(Rmc.Substring(0, Rmc.Length - 3)).IsValid);

            GpggkSentence ggk = new GpggkSentence("$GPGGK,113616.00,041006,4724.5248557,N,00937.1063064,E,3,12,1.7,EHT1123.456,M*00");
            // For GGK the empty values are the maximum dilution of precision and an empty
            // distance.
            Assert.Equal(DilutionOfPrecision.Maximum, ggk.MeanDilutionOfPrecision);
            Assert.Equal(Distance.Empty, ggk.AltitudeAboveEllipsoid);
        }

        [Fact]
        public void UnreadableDataThrowsWithTheSentence()
        {
            // The time field holds a letter, so parsing fails; the thrown exception keeps the
            // whole sentence text and wraps the underlying parse error.
            const string bad = "$GPRMC,1235x9,A,4807.038,N,01131.000,E,022.4,084.4,181226,003.1,W*22";
            NmeaSentenceException exception = Assert.Throws<NmeaSentenceException>(() => new GprmcSentence(bad));
            Assert.Equal(bad, exception.Sentence.Value);
            Assert.NotNull(exception.InnerException);
        }

        [Fact]
        public void ComposedSentencesReadBack()
        {
            // Composers write NMEA's decimal point whatever the current culture's separator.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as decimal separator, so a composer that formatted with the
            // current culture would write fields the parser can't read back.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                ComposeAndReadBack();
            }
            finally
            {
                // Restored in finally so a failing assertion doesn't leave the thread on de-DE for
                // later tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        private static void ComposeAndReadBack()
        {
            // The 70 ms part is written as .070 in the time field.
            DateTime utc = new DateTime(2026, 12, 18, 9, 5, 3, 70, DateTimeKind.Utc);
            Position position = At(-33.8688197, 151.2092955);

            GprmcSentence rmc = new GprmcSentence(utc, true, position, new Speed(12.5, SpeedUnit.Knots), new Azimuth(271.3), new Longitude(12.4, LongitudeHemisphere.East));
            // The latitude has 0.8688197 × 60 = 52.129182 minutes, written with four decimals as
            // 3352.1292,S; the longitude gives 0.2092955 × 60 = 12.55773, so 15112.5577,E.
            Assert.StartsWith("$GPRMC,090503.070,A,3352.1292,S,15112.5577,E,12.5,271.3,181226,12.4,E*", rmc.Value);
            GprmcSentence rmcBack = new GprmcSentence(rmc.Value);
            Assert.True(rmcBack.IsValid);
            Assert.Equal(utc, rmcBack.UtcDateTime);
            // Four minute decimals lose precision, so the original position only matches within a
            // tolerance, while the composed sentence's own Position matches the parsed one
            // exactly.
            Assert.True(rmcBack.Position.Equals(position, 0.2));
            Assert.Equal(rmc.Position, rmcBack.Position);
            Assert.Equal(12.5, rmcBack.Speed.ToKnots().Value, 6);
            Assert.Equal(12.4, rmcBack.MagneticVariation.DecimalDegrees, 6);

            // ToString supplies the sentence text here; 100 feet is 30.48 m, and reading back 30.5
            // m shows the altitude is written in metres with one decimal.
            GpggkSentence ggk = new GpggkSentence(utc, position, FixQuality.RealTimePositionAmbiguitiesFixed, 9, new DilutionOfPrecision(1.2), new Distance(100, DistanceUnit.Foot));
            GpggkSentence ggkBack = new GpggkSentence(ggk.ToString());
            Assert.True(ggkBack.IsValid);
            Assert.Equal(utc, ggkBack.UtcDateTime);
            Assert.Equal(ggk.Position, ggkBack.Position);
            Assert.Equal(9, ggkBack.FixedSatelliteCount);
            Assert.Equal(30.5, ggkBack.AltitudeAboveEllipsoid.ToMeters().Value, 6);

            GpggqSentence ggq = new GpggqSentence(utc, position, FixQuality.NavigationFixNoRealtimePosition, 7, new DilutionOfPrecision(2.5), new Distance(40.25, DistanceUnit.Meters));
            // GGQ is read back from GetBytes; 40.25 m returns as 40.3, again one decimal.
            GpggqSentence ggqBack = new GpggqSentence(ggq.GetBytes());
            Assert.True(ggqBack.IsValid);
            Assert.Equal(utc, ggqBack.UtcDateTime);
            Assert.Equal(ggq.Position, ggqBack.Position);
            Assert.Equal(FixQuality.NavigationFixNoRealtimePosition, ggqBack.FixQuality);
            Assert.True(ggqBack.IsFixObtained);
            Assert.Equal(2.5, ggqBack.MeanDilutionOfPrecision.Value);
            Assert.Equal(40.3, ggqBack.Altitude.ToMeters().Value, 6);
            // Formatting through string.Format must give the same text as ToString for both
            // Distance and Speed.
            Assert.Equal(ggqBack.Altitude.ToString() + " " + rmcBack.Speed.ToString(), string.Format("{0} {1}", ggqBack.Altitude, rmcBack.Speed));
        }

        [Fact]
        public void AnglesAreWrittenInDegreesAndMinutes()
        {
            Latitude latitude = new Latitude(48, 59.99996, LatitudeHemisphere.South);
            // 59.99996 minutes rounds to 60.0000 at four decimals and carries into the degrees,
            // giving 4900.0000; the southern hemisphere shows as a leading minus.
            Assert.Equal("-4900.0000", latitude.ToString("hhmm.mmmm", NmeaSentence.NmeaCultureInfo));
            Assert.Equal("S", latitude.ToString("i"));
            Longitude longitude = new Longitude(7, 3.5, LongitudeHemisphere.East);
            // The hhh pattern pads degrees to three digits; "d.d" gives decimal degrees, 7 + 3.5 /
            // 60 ≈ 7.058, rounded to 7.1.
            Assert.Equal("00703.50", longitude.ToString("hhhmm.mm", NmeaSentence.NmeaCultureInfo));
            Assert.Equal("7.1", longitude.ToString("d.d", NmeaSentence.NmeaCultureInfo));
            Assert.Equal("E", longitude.ToString("i"));
            // Azimuths wrap into 0 to 360: 370 becomes 10 and -10 becomes 350.
            Assert.Equal(10.0, Azimuth.Parse("370", NmeaSentence.NmeaCultureInfo).DecimalDegrees, 9);
            Assert.Equal(350.0, new Azimuth(-10).DecimalDegrees, 9);
        }

        [Fact]
        public void DistancesAndSpeedsConvertBetweenUnits()
        {
            Assert.Equal(30.48, new Distance(100, DistanceUnit.Foot).ToMeters().Value, 9);
            // The result stays in the left operand's unit: 10 m + 10 ft = 10 + 3.048 = 13.048 m,
            // and subtracting gives 6.952 m.
            Distance sum = new Distance(10, DistanceUnit.Meters).Add(new Distance(10, DistanceUnit.Foot));
            Assert.Equal(DistanceUnit.Meters, sum.Units);
            Assert.Equal(13.048, sum.Value, 9);
            Assert.Equal(6.952, new Distance(10, DistanceUnit.Meters).Subtract(new Distance(10, DistanceUnit.Foot)).Value, 9);
            // "v.v" formats the value with one decimal.
            Assert.Equal("13.0", sum.ToString("v.v", NmeaSentence.NmeaCultureInfo));

            // 36 km/h is 10 m/s, so 10 seconds cover 100 m; in knots it is 36 / 1.852 ≈ 19.438445.
            Speed speed = new Speed(36, SpeedUnit.KilometersPerHour);
            Assert.Equal(19.438445, speed.ToKnots().Value, 6);
            Assert.Equal(100.0, speed.ToDistance(TimeSpan.FromSeconds(10)).ToMeters().Value, 9);
            // 1 mph is 1.609344 km/h, so the sum in the left operand's unit is 37.609344.
            Speed faster = speed.Add(new Speed(1, SpeedUnit.MilesPerHour));
            Assert.Equal(SpeedUnit.KilometersPerHour, faster.Units);
            Assert.Equal(37.609344, faster.Value, 6);
            Assert.Equal(35.0, speed.Subtract(new Speed(1, SpeedUnit.KilometersPerHour)).Value, 9);
        }

        [Fact]
        public void PositionsTravelOnTheSphere()
        {
            Position start = At(0, 0);
            // 111195.08 m due north from the origin lands on one degree of latitude here, and the
            // bearing back is due south.
            Position north = start.TranslateTo(new Azimuth(0), new Distance(111195.08, DistanceUnit.Meters));
            Assert.Equal(1.0, north.Latitude.DecimalDegrees, 5);
            Assert.Equal(0.0, north.Longitude.DecimalDegrees, 9);
            Assert.Equal(180.0, north.BearingTo(start).DecimalDegrees, 6);
            Assert.Equal(90.0, start.BearingTo(At(0, 1)).DecimalDegrees, 6);

            Position paris = At(48.8566, 2.3522);
            Position moved = paris.TranslateTo(new Azimuth(45), new Distance(1000, DistanceUnit.Meters));
            // Moving 1000 m puts the positions 1000 m apart, so a tolerance of 1000.01 accepts
            // them and 999.9 rejects them.
            Assert.True(paris.Equals(moved, 1000.01));
            Assert.False(paris.Equals(moved, 999.9));
            Assert.Equal(45.0, paris.BearingTo(moved).DecimalDegrees, 2);
            // Going one degree east from 179.5 crosses the antimeridian and wraps to -179.5.
            Assert.Equal(-179.5, At(0, 179.5).TranslateTo(new Azimuth(90), new Distance(111195.08, DistanceUnit.Meters)).Longitude.DecimalDegrees, 4);
        }

        [Fact]
        public void RectanglesHoldTheirPositions()
        {
            // The rectangle runs from 170E eastward to 170W, so it spans the antimeridian; its
            // longitude range covers 179 and -175 but not 0.
            GeographicRectangle pacific = new GeographicRectangle(
                new Latitude(10, 0, LatitudeHemisphere.North), new Longitude(170, LongitudeHemisphere.East),
                new Latitude(10, 0, LatitudeHemisphere.South), new Longitude(170, LongitudeHemisphere.West));
            Assert.True(pacific.IsOverlapping(At(5, 179)));
            Assert.True(At(-5, -175).IsWithin(pacific));
            Assert.False(pacific.IsOverlapping(At(0, 0)));
            // Longitude 179 is inside, but latitude 11 lies north of the 10N edge.
            Assert.False(pacific.IsOverlapping(At(11, 179)));
            // The centre of the 170E to 170W span lies on the antimeridian, which may be reported
            // as 180 or -180, hence the absolute value.
            Assert.Equal(180.0, Math.Abs(pacific.Center.Longitude.DecimalDegrees), 9);
            // Random positions must be drawn inside the rectangle, checked twenty times.
            for (int i = 0; i < 20; i++)
                Assert.True(Position.Random(pacific).IsWithin(pacific));
            Assert.True(GeographicRectangle.Maximum.IsOverlapping(At(-89, 179)));
        }
    }
}
