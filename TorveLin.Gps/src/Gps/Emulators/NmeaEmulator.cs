using System;
using System.Threading;
using System.Runtime.CompilerServices;

using TorveLin.Gps;
using TorveLin.Gps.Nmea;

namespace TorveLin.Gps.Emulators
{
    /// <summary>
    /// Represents an instance of an NMEA-0183 protocol <see cref="Emulators.Emulator"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Programmers wishing to test their NMEA GPS integration prior to purchasing
    /// a GPS device for use can utilize any of the <see cref="Emulator"/> 
    /// implementations present in this library.  Future versions of the library
    /// may implement more protocol emulators as time and resources permit.
    /// </para>
    /// <para>
    /// <b>National Marine Electronics Association</b> or <b>NMEA</b> for
    /// short, is not only a standards organization for the marine sector, but
    /// also a data communication and gps-based protocol widely used in
    /// GPS devices.  This class actively simulates a GPS device that outputs
    /// NMEA-0183 data.
    /// </para>
    /// </remarks>
    public abstract class NmeaEmulator : Emulator
    {
        private const int MaximumInterpolationIterations = 50;
        
        private bool pIsFixed;
        private FixMethod pFixMethod;
        private FixQuality pFixQuality;
        private SatelliteCollection pSatellites;


        /// <summary>
        /// Initializes a new instance of the <see cref="NmeaEmulator"/> class.
        /// </summary>
        protected NmeaEmulator()
            : this("GPS.NET Device Emulator [NMEA-0183] (http://www.device-emulators.example)")
        {
            // Pass to the other constructor
        }

        private DifferentialGps pDifferentialGps = new DifferentialGps();
        private FixMode pFixMode = FixMode.Manual;
        private DilutionOfPrecision pHorizontalDilutionOfPrecision = DilutionOfPrecision.Maximum;
        private Longitude pMagneticVariation = Longitude.Empty;
        private DilutionOfPrecision pMeanDilutionOfPrecision = DilutionOfPrecision.Maximum;
        private DilutionOfPrecision pVerticalDilutionOfPrecision = DilutionOfPrecision.Maximum;

        private Random NewRandom = new Random();

        /// <summary>
        /// Initializes a new instance of the <see cref="NmeaEmulator"/>
        /// class.
        /// </summary>
        /// <param name="threadName">
        /// Name of the emulation thread.
        /// </param>
        protected NmeaEmulator(string threadName)
            : base(threadName)
        {
            if (pSatellites == null)
            {
                pSatellites = SatelliteCollection.Random();
            }
        }

        /// <summary>
        /// This method is called by the base Emulator class for each emulation pass.
        /// </summary>
        protected override void OnEmulation()
        {
            SatelliteCollection newsats = new SatelliteCollection();
            int FixCount = 0;

            // We use the SatelliteCollection class to actually hold our content, but we perform
            // the range computation here and adjust our elevations and azimuths and signals.
            lock (pSatellites.SyncRoot)
            {
                // Change the signal-to-noise ratio for each satellite
                foreach (Satellite satellite in pSatellites)
                {
                    if (NewRandom.Next(6) == 2)
                    {
                        if (NewRandom.Next(2) == 0)
                        {
                            int Interpolation = satellite.SignalToNoiseRatio.Increment().Value;
                            if (Interpolation > MaximumInterpolationIterations) Interpolation = MaximumInterpolationIterations;
                            newsats.Add(new Satellite(satellite.PseudorandomNumber, satellite.Azimuth, satellite.Elevation, new SignalToNoiseRatio(Interpolation)));
                        }
                        else
                        {
                            int Interpolation = satellite.SignalToNoiseRatio.Decrement().Value;
                            if (Interpolation < 0) Interpolation = 0;
                            newsats.Add(new Satellite(satellite.PseudorandomNumber, satellite.Azimuth, satellite.Elevation, new SignalToNoiseRatio(Interpolation)));
                        }
                    }

                    if (satellite.IsFixed) { FixCount++; }
                }
                pSatellites.MergeWith(newsats);
            }

            Thread.Sleep(0);

            // Calculate DOP (we'll go with a rough linear trend as our example: more satellites means smaller DOP)
            switch (FixCount)
            {
                case 0:
                    pHorizontalDilutionOfPrecision = DilutionOfPrecision.Maximum;
                    pVerticalDilutionOfPrecision = DilutionOfPrecision.Maximum;
                    pMeanDilutionOfPrecision = DilutionOfPrecision.Maximum;
                    return;

                case 1: case 2:
                    pHorizontalDilutionOfPrecision = DilutionOfPrecision.Maximum;
                    pVerticalDilutionOfPrecision = DilutionOfPrecision.Maximum;
                    pMeanDilutionOfPrecision = DilutionOfPrecision.Maximum;
                    return;

                case 3:
                    //We should expect slow results in this configuration
                    pHorizontalDilutionOfPrecision = DilutionOfPrecision.Fair;
                    pVerticalDilutionOfPrecision = DilutionOfPrecision.Fair;
                    pMeanDilutionOfPrecision = DilutionOfPrecision.Fair;
                    return;

                case 4:
                    //This is a little better and should result in better position calculations
                    pHorizontalDilutionOfPrecision = DilutionOfPrecision.Good;
                    pVerticalDilutionOfPrecision = DilutionOfPrecision.Good;
                    pMeanDilutionOfPrecision = DilutionOfPrecision.Good;
                    return;

                case 5:
                    //Represents where GPS related to altitude and what not should work pretty good nearly perfectly.
                    pHorizontalDilutionOfPrecision = DilutionOfPrecision.Excellent;
                    pVerticalDilutionOfPrecision = DilutionOfPrecision.Excellent;
                    pMeanDilutionOfPrecision = DilutionOfPrecision.Excellent;
                    return;

                default:
                    pHorizontalDilutionOfPrecision = DilutionOfPrecision.Ideal;
                    pVerticalDilutionOfPrecision = DilutionOfPrecision.Ideal;
                    pMeanDilutionOfPrecision = DilutionOfPrecision.Ideal;
                    return;
            }
        }

        /// <summary>
        /// Gets a copy of an indication of the type of differential GPS link the
        /// current <see cref="NmeaEmulator"/> instance is connected to.
        /// </summary>
        public DifferentialGps DifferentialGps
        {
            get
            {
                return this.pDifferentialGps;
            }
            set
            {
                this.pDifferentialGps = value;
            }
        }

        /// <summary>
        /// Gets or sets a copy of an indication representing the current method of triangulation
        /// being used by the current emulated GPS receiver.
        /// </summary>
        public FixMethod FixMethod
        {
            get
            {
                return this.pFixMethod;
            }
            set
            {
                this.pFixMethod = value;
            }
        }

        /// <summary>
        /// Gets a copy of an indication of the method in which the instance
        /// of the current <see cref="NmeaEmulator"/> was created or last had
        /// its fix.
        /// </summary>
        /// <value>
        /// <para>
        /// Defaults to <see cref="FixMode.Manual"/>.
        /// </para>
        /// </value>
        public FixMode FixMode
        {
            get
            {
                return this.pFixMode;
            }
            set
            {
                this.pFixMode = value;
            }
        }

        /// <summary>
        /// Gets a copy of an indication specifying whether or not the fix being reported
        /// was one corrected by differential means.
        /// </summary>
        public FixQuality FixQuality
        {
            get
            {
                return this.pFixQuality;
            }
            set
            {
                this.pFixQuality = value;
            }
        }

        /// <summary>
        /// Gets a copy of the calculated level of horizontal accuracy of the
        /// receiver's position.
        /// </summary>
        public DilutionOfPrecision HorizontalDilutionOfPrecision
        {
            get
            {
                return this.pHorizontalDilutionOfPrecision;
            }
            set
            {
                this.pHorizontalDilutionOfPrecision = value;
            }
        }

        /// <summary>
        /// Gets or sets whether or not the current instance of the <see cref="NmeaEmulator"/>
        /// class is currently fixed or not.
        /// </summary>
        public bool IsFixed
        {
            get
            {
                return this.pIsFixed;
            }
            set
            {
                this.pIsFixed = value;
            }
        }

        /// <summary>
        /// Gets a copy of the magnetic variation reported by the receiver.
        /// </summary>
        public Longitude MagneticVariation
        {
            get
            {
                return this.pMagneticVariation;
            }
            set
            {
                this.pMagneticVariation = value;
            }
        }

        /// <summary>
        /// Gets a copy of the mean dilution of precision of the receiver's
        /// position.
        /// </summary>
        public DilutionOfPrecision MeanDilutionOfPrecision
        {
            get
            {
                return this.pMeanDilutionOfPrecision;
            }
            set
            {
                this.pMeanDilutionOfPrecision = value;
            }
        }

        /// <summary>
        /// Gets or sets the set of satellite objects comprising the satellite constellation of the
        /// current NMEA emulator instance.
        /// </summary>
        public SatelliteCollection Satellites
        {
            get
            {
                return this.pSatellites;
            }
            set
            {
                this.pSatellites = value;
            }
        }

        /// <summary>
        /// Gets a copy of the calculated level of vertical accuracy of the
        /// receiver's position.
        /// </summary>
        public DilutionOfPrecision VerticalDilutionOfPrecision
        {
            get
            {
                return this.pVerticalDilutionOfPrecision;
            }
            set
            {
                this.pVerticalDilutionOfPrecision = value;
            }
        }

        /// <summary>
        /// Gets a formal string representing the content of the <see cref="NmeaEmulator"/> instance.
        /// </summary>
        /// <returns>
        /// <para>
        /// A string naming the emulator as an NMEA-0183 GPS device emulator.
        /// </para>
        /// </returns>
        public override string ToString()
        {
            return "NMEA-0183 GPS Device Emulator";
        }

        /// <summary>
        /// Gets a generic string describing the type of protocol emulated.
        /// </summary>
        /// <value>
        /// The base value of this property is "NMEA-0183".  Given the fact that
        /// any NMEA capable device can understand the base NMEA-0183 protocol,
        /// it is not recommended to override this value.
        /// </value>
        public override string Protocol
        {
            get
            {
                return "NMEA-0183";
            }
        }

        /// <summary>
        /// Writes to the outgoing client buffer.
        /// </summary>
        /// <param name="sentence">
        /// The <see cref="NmeaSentence"/> to write to the client.
        /// </param>
        /// <remarks>
        /// This method writes the value of the NMEA sentence as a string.
        /// </remarks>
        protected void WriteToClient(NmeaSentence sentence)
        {
            this.WriteToClient(sentence.Value);
        }
    }
}
