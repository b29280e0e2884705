/*
 * Emulates a Garmin eTrex Vista by writing NMEA-0183 lines to the client, keeping a timer for each
 * sentence type. Each OnEmulation pass runs the base step first. It then checks every sentence
 * type: once the time since that type was last sent exceeds its interval, it writes the sentence
 * and records the current time. Standard sentences are built from the emulator's properties
 * through the Nmea sentence classes. The $GPRMB line and the block headed by $GPBOD are fixed
 * strings. Every pass ends with a quarter-second sleep.
 */
using System;

using TorveLin.Gps;
using TorveLin.Gps.Nmea;

namespace TorveLin.Gps.Emulators
{
    /// <summary>
    /// An <see cref="Emulator"/> that emulates the Garmin® eTrex Vista.
    /// </summary>
    public sealed class GarminEtrexVistaNmeaEmulator : NmeaEmulator
    {
        /// <summary>
        /// Every last-sent time starts when the emulator is created, so no sentence goes out until
        /// its interval has first elapsed after construction.
        /// </summary>
        private DateTime pGprmcLastSent = DateTime.Now; // When this emulator last sent the sentence
        private DateTime pGprmbLastSent = DateTime.Now; // When this emulator last sent the sentence
        private DateTime pGpggaLastSent = DateTime.Now; // When this emulator last sent the sentence
        private DateTime pGpgsaLastSent = DateTime.Now; // When this emulator last sent the sentence
        private DateTime pGpgsvLastSent = DateTime.Now; // When this emulator last sent the sentence
        private DateTime pGpgllLastSent = DateTime.Now; // When this emulator last sent the sentence
        private DateTime pGpbodLastSent = DateTime.Now; // When this emulator last sent the sentence

        /// <summary>
        /// Most sentences repeat every second and $GPGSV every five seconds. For the types whose
        /// check tests for TimeSpan.Zero, a zero interval switches them off. $GPRMB and the $GPBOD
        /// block have no such test and are sent whenever their elapsed time exceeds the interval.
        /// </summary>
        private TimeSpan pGprmcInterval = new TimeSpan(0, 0, 1);
        private TimeSpan pGprmbInterval = new TimeSpan(0, 0, 1);
        private TimeSpan pGpggaInterval = new TimeSpan(0, 0, 1);
        private TimeSpan pGpgsaInterval = new TimeSpan(0, 0, 1);
        private TimeSpan pGpgsvInterval = new TimeSpan(0, 0, 5);
        private TimeSpan pGpgllInterval = new TimeSpan(0, 0, 1);
        private TimeSpan pGpbodInterval = new TimeSpan(0, 0, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="GarminEtrexVistaNmeaEmulator"/> class.
        /// </summary>
        public GarminEtrexVistaNmeaEmulator()
            : base("Garmin® eTrex Vista Emulator [NMEA-0183] (http://www.device-emulators.example)") { }

        /// <summary>
        /// Creates a copy of the current instance and returns it.
        /// </summary>
        /// <returns>
        /// An <see cref="Emulator"/> clone of the current instance.
        /// </returns>
        public override Emulator Clone()
        {
            // Copies each setting through the public properties, and the route items are added to
            // the clone's Route with AddRange. The clone's last-sent times start at its own
            // creation, so its sentence schedule begins afresh.
            GarminEtrexVistaNmeaEmulator clone = new GarminEtrexVistaNmeaEmulator();
            clone.AllowRandomRoutes = this.AllowRandomRoutes;
            clone.Altitude = this.Altitude;
            clone.BaudRate = this.BaudRate;
            clone.CurrentPosition = this.CurrentPosition;
            clone.DifferentialGps = this.DifferentialGps;
            clone.FixMethod = this.FixMethod;
            clone.FixMode = this.FixMode;
            clone.FixQuality = this.FixQuality;
            clone.HorizontalDilutionOfPrecision = this.HorizontalDilutionOfPrecision;
            clone.IsFixed = this.IsFixed;
            clone.MagneticVariation = this.MagneticVariation;
            clone.MeanDilutionOfPrecision = this.MeanDilutionOfPrecision;
            clone.Route.AddRange(this.Route);
            clone.RouteBoundary = this.RouteBoundary;
            clone.Satellites = this.Satellites;
            clone.Speed = this.Speed;
            clone.ThreadPriority = this.ThreadPriority;
            clone.VerticalDilutionOfPrecision = this.VerticalDilutionOfPrecision;
            return clone;
        }

        /// <summary>
        /// Provides the actual emulation of the GPS device.
        /// </summary>
        protected override void OnEmulation()
        {
            // Runs the base step first; the sentences below read the emulator's properties as they
            // stand after it.
            base.OnEmulation();

            // $GPRMC
            if (!pGprmcInterval.Equals(TimeSpan.Zero))
            {
                // The comparison is strictly greater than. With a one-second interval, a check at
                // exactly 1000 ms waits for a later pass.
                if (DateTime.Now.Subtract(pGprmcLastSent).TotalMilliseconds > pGprmcInterval.TotalMilliseconds)
                {
                    GprmcSentence rmcSentence = new GprmcSentence(this.UtcDateTime, this.IsFixed, this.CurrentPosition, this.Speed, this.Bearing, this.MagneticVariation);
                    this.WriteLineToClient(rmcSentence.ToString());
                    pGprmcLastSent = DateTime.Now;
                }
            }

            // $GPRMB
            if (DateTime.Now.Subtract(pGprmbLastSent).TotalMilliseconds > pGprmbInterval.TotalMilliseconds)
            {
                // Always the same text, whatever the emulator's state.
                this.WriteLineToClient("$GPRMB,V,,,,,,,,,,,,A,S*0E");
                pGprmbLastSent = DateTime.Now;
            }

            // $GPGGA
            if (!pGpggaInterval.Equals(TimeSpan.Zero))
            {
                if (DateTime.Now.Subtract(pGpggaLastSent).TotalMilliseconds > pGpggaInterval.TotalMilliseconds)
                {
                    // The satellite count is the number of fixed satellites, and geoidal
                    // separation is always Distance.Empty. A DGPS age of zero leaves the age and
                    // station fields empty.
                    GpggaSentence ggaSentence = new GpggaSentence(this.UtcDateTime, this.CurrentPosition, this.FixQuality, this.Satellites.FixedSatellites.Count, this.HorizontalDilutionOfPrecision, this.Altitude, Distance.Empty, this.DifferentialGps.Age, this.DifferentialGps.StationId);
                    this.WriteLineToClient(ggaSentence.ToString());
                    pGpggaLastSent = DateTime.Now;
                }
            }


            // $GPGSA
            if (!pGpgsaInterval.Equals(TimeSpan.Zero))
            {
                if (DateTime.Now.Subtract(pGpgsaLastSent).TotalMilliseconds > pGpgsaInterval.TotalMilliseconds)
                {
                    GpgsaSentence gsaSentence = new GpgsaSentence(this.FixMode, this.FixMethod, this.Satellites.FixedSatellites, this.MeanDilutionOfPrecision, this.HorizontalDilutionOfPrecision, this.VerticalDilutionOfPrecision);
                    this.WriteLineToClient(gsaSentence.ToString());
                    pGpgsaLastSent = DateTime.Now;
                }
            }

            // $GPGSV
            if (!pGpgsvInterval.Equals(TimeSpan.Zero))
            {
                if (DateTime.Now.Subtract(pGpgsvLastSent).TotalMilliseconds > pGpgsvInterval.TotalMilliseconds)
                {
                    // One pass can write several $GPGSV lines, as many as FromSatellites yields.
                    // The timestamp is updated once, after all of them are written.
                    foreach (GpgsvSentence gsvSentence in GpgsvSentence.FromSatellites(this.Satellites))
                    {
                        this.WriteLineToClient(gsvSentence.ToString());
                    }
                    pGpgsvLastSent = DateTime.Now;
                }
            }

            // $GPGLL
            if (!pGpgllInterval.Equals(TimeSpan.Zero))
            {
                if (DateTime.Now.Subtract(pGpgllLastSent).TotalMilliseconds > pGpgllInterval.TotalMilliseconds)
                {
                    GpgllSentence gllSentence = new GpgllSentence(this.CurrentPosition, this.UtcDateTime, this.IsFixed);
                    this.WriteLineToClient(gllSentence.ToString());
                    pGpgllLastSent = DateTime.Now;
                }
            }

            // $GPBOD
            if (DateTime.Now.Subtract(pGpbodLastSent).TotalMilliseconds > pGpbodInterval.TotalMilliseconds)
            {
                // These six fixed lines share the $GPBOD timer and always go out together.
                this.WriteLineToClient("$GPBOD,,T,,M,,*47");
                this.WriteLineToClient("$PGRME,15.0,M,22.5,M,27.0,M*1A");
                this.WriteLineToClient("$PGRMZ,5404,f*31");
                this.WriteLineToClient("$PGRMM,WGS 84*06");
                this.WriteLineToClient("$HCHDG,120.0,,,10.1,E*1A");
                this.WriteLineToClient("$GPRTE,1,1,c,*37");
                pGpbodLastSent = DateTime.Now;
            }

            // The 250 ms pause at the end of each pass means a sentence can go out up to about
            // that much later than its interval.
            System.Threading.Thread.Sleep(250);
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        /// <returns>
        /// A string-based representation of the current object.
        /// </returns>
        public override string ToString()
        {
            // Returns a fixed name that does not depend on the description passed to the base
            // constructor.
            return "Garmin® eTrex Vista Emulator (NMEA-0183)";
        }
    }
}
