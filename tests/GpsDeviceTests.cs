/*
 * xUnit tests cover the NMEA emulator's output and cloning, protocol detection on virtual,
 * stream-backed and pseudo-terminal serial devices, a Bluetooth device without a radio, packet
 * collections, and SharedReadStream fan-out. Tests that touch the static Devices events or
 * NmeaStream.DefaultReadTimeout attach or change them inside try blocks and undo the change in
 * finally, so no handler or setting leaks into the next test. Timing-dependent checks poll through
 * WaitFor instead of sleeping a fixed time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GpsPty;
using TorveLin.Gps;
using TorveLin.Gps.Emulators;
using TorveLin.Gps.Nmea;
using TorveLin.IO;
using TorveLin.IO.Bluetooth;
using TorveLin.IO.Serial;
using Xunit;

namespace TorveLin.Tests
{
    public class GpsDeviceTests
    {
        /// <summary>A device whose stream is given, such as one that speaks no NMEA.</summary>
        private sealed class StreamDevice : Device
        {
            /// <summary>
            /// This factory runs on every GetHardwareStream call, so each detection attempt gets a
            /// fresh stream or a fresh exception.
            /// </summary>
            private readonly Func<Stream> pOpen;

            public StreamDevice(Func<Stream> open)
            {
                pOpen = open;
            }

            public override Stream GetHardwareStream()
            {
                return pOpen();
            }
        }

        /// <summary>
        /// Polls every 20 ms for up to 15 seconds and returns without failing on timeout, which
        /// leaves the assertions that follow to report the failure.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(15);
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(20);
        }

        /// <summary>
        /// Detection runs in the background, so the wait is needed before IsGpsDevice or Protocol
        /// can be checked.
        /// </summary>
        private static void Detect(Device device)
        {
            device.DetectProtocol();
            device.WaitForProtocolDetection();
        }

        [Fact]
        public void EmulatorSendsValidSentencesWhileMoving()
        {
            GarminEtrexVistaNmeaEmulator emulator = new GarminEtrexVistaNmeaEmulator();
            List<Position> reached = new List<Position>();
            emulator.WaypointReached += delegate(object sender, PositionEventArgs e) { reached.Add(e.Position); };
            Position start = emulator.CurrentPosition;
            Assert.False(start.IsEmpty);
            Assert.Equal(emulator.Route[0], start);

            byte[] buffer = new byte[4096];
            StringBuilder text = new StringBuilder();
            HashSet<string> seen = new HashSet<string>();
            string[] wanted = { "$GPRMC", "$GPGGA", "$GPGSA", "$GPGSV", "$GPGLL", "$PGRMZ" };
            DateTime end = DateTime.UtcNow.AddSeconds(12);
            // Loops until all six sentence identifiers have been seen or 12 seconds have passed.
            while (DateTime.UtcNow < end && !seen.IsSupersetOf(wanted))
            {
                int count = emulator.Read(buffer, 0, buffer.Length);
                if (count > 0)
                    text.Append(Encoding.ASCII.GetString(buffer, 0, count));
                else
                    Thread.Sleep(50);
                string all = text.ToString();
                // Only complete lines are parsed. For "A\r\nB\r\nC", lineEnd is 4, the lines A and
                // B are checked, and Remove(0, 6) leaves "C" to be completed by the next read.
                int lineEnd = all.LastIndexOf("\r\n");
                if (lineEnd < 0)
                    continue;
                foreach (string line in all.Substring(0, lineEnd).Split(new[] { "\r\n" }, StringSplitOptions.None))
                {
                    NmeaSentence sentence = new NmeaSentence(line);
                    Assert.True(sentence.IsValid, line);
                    seen.Add(sentence.Words[0]);
                }
                text.Remove(0, lineEnd + 2);
            }
            Assert.Superset(new HashSet<string>(wanted), seen);

            Assert.NotEmpty(reached);
            // The first route point itself is reported as reached when the emulator starts.
            Assert.Equal(emulator.Route[0], reached[0]);
            Position next = emulator.Route[1];
            // The emulator must have moved more than one meter from its start and be within 200 m
            // of the second route point.
            Assert.False(start.Equals(emulator.CurrentPosition, 1.0));
            Assert.True(emulator.CurrentPosition.Equals(next, 200.0));
            double turn = emulator.CurrentPosition.BearingTo(next).DecimalDegrees - emulator.Bearing.DecimalDegrees;
            // This maps the turn into [-180, 180): 359.5 gives 899.5 % 360 - 180 = -0.5, which is
            // within the one-degree limit.
            Assert.True(Math.Abs((turn + 540) % 360 - 180) < 1, "heading " + turn + " degrees off the next route point");

            emulator.Close();
            Assert.False(emulator.IsOpen);
            // After Close, any Read must throw ObjectDisposedException.
            Assert.Throws<ObjectDisposedException>(() => emulator.Read(buffer, 0, 1));
        }

        [Fact]
        public void CloneCopiesTheSettings()
        {
            GarminEtrexVistaNmeaEmulator emulator = new GarminEtrexVistaNmeaEmulator();
            emulator.Altitude = new Distance(1234, DistanceUnit.Meters);
            emulator.Speed = new Speed(7, SpeedUnit.Knots);
            emulator.IsFixed = true;
            emulator.FixQuality = FixQuality.GpsFix;
            emulator.MagneticVariation = new Longitude(2, LongitudeHemisphere.West);
            GarminEtrexVistaNmeaEmulator clone = (GarminEtrexVistaNmeaEmulator)emulator.Clone();
            Assert.Equal(emulator.Altitude, clone.Altitude);
            Assert.Equal(emulator.Speed, clone.Speed);
            Assert.True(clone.IsFixed);
            Assert.Equal(FixQuality.GpsFix, clone.FixQuality);
            Assert.Equal(emulator.MagneticVariation, clone.MagneticVariation);
            Assert.Equal(emulator.CurrentPosition, clone.CurrentPosition);
            // The clone shares the same satellites object instead of copying it.
            Assert.Same(emulator.Satellites, clone.Satellites);
            Assert.Equal("(No differential GPS in effect.)", clone.DifferentialGps.ToString());
        }

        [Fact]
        public void VirtualDeviceIsDetectedAndRegistered()
        {
            List<Device> attempted = new List<Device>(), registered = new List<Device>();
            DeviceEventHandler onAttempt = delegate(object sender, DeviceEventArgs e) { attempted.Add(e.Device); };
            DeviceEventHandler onRegister = delegate(object sender, DeviceEventArgs e) { registered.Add(e.Device); };
            // These are static events, so both handlers are removed in finally.
            Devices.DeviceDetectionAttempted += onAttempt;
            Devices.GpsDeviceRegistered += onRegister;
            try
            {
                VirtualDevice device = new VirtualDevice(new GarminEtrexVistaNmeaEmulator());
                Detect(device);
                Assert.True(device.IsGpsDevice);
                Assert.Equal(NmeaInterpreter.ProtocolName, device.Protocol);
                Assert.Contains(device, attempted);
                Assert.Contains(device, registered);
                Assert.True(device.IsPreviouslyDetected);
                // Only Windows Mobile has the GPS Intermediate Driver.
                Assert.False(SharedGpsDevice.IsSupported);
                // Without shared-driver support, Devices exposes no shared device.
                Assert.Null(Devices.SharedGpsDevice);

                Interpreter interpreter = device.GetInterpreter();
                Assert.IsType<NmeaInterpreter>(interpreter);
                Assert.IsAssignableFrom<Emulator>(interpreter.BaseStream);
                NmeaStream stream = (NmeaStream)device.GetParsingStream();
                // The NmeaStream reads the interpreter's own emulator stream, so disposing the
                // interpreter must also stop this reader.
                stream.BaseStream = interpreter.BaseStream;
                Assert.True(stream.ReadSentence().IsValid);
                interpreter.Dispose();
                Assert.Null(interpreter.BaseStream);
                // Once the interpreter is disposed, its base stream is cleared and the stream it
                // shared throws on the next read.
                Assert.Throws<ObjectDisposedException>(() => stream.ReadSentence());
            }
            finally
            {
                Devices.DeviceDetectionAttempted -= onAttempt;
                Devices.GpsDeviceRegistered -= onRegister;
            }
        }

        [Fact]
        public void DetectionRejectsOtherDataAndReportsFailures()
        {
            TimeSpan timeout = NmeaStream.DefaultReadTimeout;
            // Shortening the read timeout to one second makes detection give up quickly on the
            // device that sends no NMEA; the old value is restored in finally.
            NmeaStream.DefaultReadTimeout = TimeSpan.FromSeconds(1);
            List<object> failed = new List<object>();
            ExceptionEventHandler onFailure = delegate(object sender, ExceptionEventArgs e) { failed.Add(sender); Assert.IsType<IOException>(e.Exception); };
            Devices.DeviceDetectionExceptionOccurred += onFailure;
            try
            {
                // This data holds no sentence that detection accepts, yet it reads without error,
                // so no failure may be reported.
                StreamDevice silent = new StreamDevice(() => new MemoryStream(Encoding.ASCII.GetBytes("hello\r\n$GPRMC,1*00\r\n")));
                Detect(silent);
                Assert.False(silent.IsGpsDevice);
                Assert.Empty(failed);

                // Opening this device throws, and the test expects exactly one report of that
                // failure, with the device itself as sender.
                StreamDevice broken = new StreamDevice(() => { throw new IOException("no port"); });
                Detect(broken);
                Assert.False(broken.IsGpsDevice);
                Assert.Equal(new object[] { broken }, failed.ToArray());
            }
            finally
            {
                Devices.DeviceDetectionExceptionOccurred -= onFailure;
                NmeaStream.DefaultReadTimeout = timeout;
            }
        }

        [Fact]
        public void SerialDeviceReadsTheGpsOnAPseudoTerminal()
        {
            // A numbered port name ends with a colon.
            Assert.Equal("COM4:", new SerialDevice(CommunicationPort.Com4, BaudRate.Baud4800).PortName);
            Assert.Throws<IOException>(() => new SerialDevice("/dev/no-such-port", BaudRate.Baud4800).GetHardwareStream());

            // The pseudo-terminal gives SerialDevice a real port path backed by the emulator.
            using (PseudoTerminalGps terminal = new PseudoTerminalGps(new GarminEtrexVistaNmeaEmulator()))
            {
                SerialDevice device = new SerialDevice(terminal.PortName, BaudRate.Baud4800);
                Assert.Equal("Serial Device on " + terminal.PortName, device.ToString());
                Detect(device);
                Assert.True(device.IsGpsDevice);
                Assert.Equal("NMEA-0183", device.Protocol);

                // A fresh NmeaStream is placed over a second hardware stream opened after
                // detection, and it must read five valid sentences.
                NmeaStream stream = new NmeaStream();
                stream.BaseStream = device.GetHardwareStream();
                try
                {
                    for (int i = 0; i < 5; i++)
                        Assert.True(stream.ReadSentence().IsValid);
                    Assert.True(stream.Length >= 0);
                }
                finally
                {
                    stream.Close();
                }
            }
        }

        [Fact]
        public void BluetoothDeviceWithoutARadioGivesNoStream()
        {
            // The address prints as the six bytes in hexadecimal, colon-separated, in the order
            // given.
            BluetoothAddress address = new BluetoothAddress(new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 });
            BluetoothDevice device = new BluetoothDevice(address, "Receiver");
            Assert.Equal("00:11:22:33:44:55", device.Address.ToString());
            Assert.Equal("Receiver", device.DeviceName);
            Assert.Equal(new Guid("00001101-0000-1000-8000-00805F9B34FB"), device.ServiceGuid);
            // A null name gives the form that shows only the address.
            Assert.Equal("Bluetooth® Device at 00:11:22:33:44:55", new BluetoothDevice(address, (string)null).ToString());
            // Without a Bluetooth radio, no hardware stream can be opened, so the result is null.
            Assert.Null(device.GetHardwareStream());
        }

        [Fact]
        public void PacketCollectionsKeepTheirPackets()
        {
            NmeaSentence first = new NmeaSentence("$GPRMB,V,,,,,,,,,,,,A,S*0E");
            NmeaSentence second = new NmeaSentence("$PGRMZ,5404,f*31");
            NmeaSentence third = new NmeaSentence("$PGRMM,WGS 84*06");
            PacketCollection packets = new PacketCollection();
            // The synchronized wrapper reads the same list, so it sees the Add, Insert and Remove
            // calls made on packets afterwards.
            PacketCollection synchronized = PacketCollection.Synchronized(packets);
            packets.Add(first);
            packets.Add(third);
            // Inserting at index 1 places second between first and third.
            packets.Insert(1, second);
            Assert.Equal(3, packets.Count);
            Assert.Same(second, packets[1]);
            Assert.Equal(2, packets.IndexOf(third));
            packets.Remove(first);
            Assert.Equal(new Packet[] { second, third }, new List<object>(Enumerate(packets)).ToArray());
            Assert.Equal(2, synchronized.Count);
            Assert.Same(third, synchronized[1]);
            Assert.False(((System.Collections.ICollection)packets).IsSynchronized);
            Assert.True(((System.Collections.ICollection)synchronized).IsSynchronized);
        }

        private static IEnumerable<object> Enumerate(PacketCollection packets)
        {
            foreach (object packet in packets)
                yield return packet;
        }

        [Fact]
        public void SharedReadStreamGivesEachReaderWhatFollowsItsJoining()
        {
            GarminEtrexVistaNmeaEmulator emulator = new GarminEtrexVistaNmeaEmulator();
            SharedReadStream shared = new SharedReadStream(emulator);
            // A buffer size of zero is rejected; 1024 is then set before any reader joins.
            Assert.Throws<ArgumentOutOfRangeException>(() => shared.BufferSize = 0);
            shared.BufferSize = 1024;
            try
            {
                Stream early = shared.GetStream();
                WaitFor(() => early.Length > 0);
                Stream late = shared.GetStream();
                // Waits until the late reader has data and the early reader holds more, since the
                // early reader also has everything sent before the late one joined.
                WaitFor(() => late.Length > 0 && early.Length > late.Length);
                string earlyText = new StreamReader(early).ReadToEnd();
                string lateText = new StreamReader(late).ReadToEnd();
                // The late reader starts inside the early one's text; more may have come since.
                string joined = lateText.Substring(0, Math.Min(lateText.Length, 40));
                // An index above zero shows that the late text starts after the early text's
                // beginning and not at it.
                Assert.True(earlyText.IndexOf(joined, StringComparison.Ordinal) > 0);
            }
            finally
            {
                shared.Close();
            }
        }

        /// <summary>A source that has failed, as a receiver that was unplugged.</summary>
        private sealed class FailedStream : MemoryStream
        {
            /// <summary>
            /// Counts how often the source was read, including reads that threw.
            /// </summary>
            public int Reads;

            public override int Read(byte[] buffer, int offset, int count)
            {
                Reads++;
                throw new IOException("The device is gone.");
            }
        }

        [Fact]
        public void SharedReadStreamReadsANetworkStreamAndWaitsOnAFailedSource()
        {
            // Port 0 lets the system pick a free loopback port, which is then read back from
            // LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (TcpClient client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                using (TcpClient server = listener.AcceptTcpClient())
                {
                    SharedReadStream shared = new SharedReadStream(server.GetStream());
                    try
                    {
                        Stream reader = shared.GetStream();
                        byte[] sentence = Encoding.ASCII.GetBytes("$PGRMM,WGS 84*06\r\n");
                        client.GetStream().Write(sentence, 0, sentence.Length);
                        // The sentence is 18 bytes long, carriage return and line feed included,
                        // so the reader is complete once its Length reaches that count.
                        WaitFor(() => reader.Length == sentence.Length);
                        Assert.Equal("$PGRMM,WGS 84*06\r\n", new StreamReader(reader).ReadToEnd());
                    }
                    finally
                    {
                        shared.Close();
                    }
                }
            }
            listener.Stop();

            FailedStream failed = new FailedStream();
            // The shared stream keeps reading the failing source in the background even though no
            // reference to it is kept.
            new SharedReadStream(failed);
            Thread.Sleep(500);
            failed.Close();
            // Between 1 and 20 reads in about 500 ms means the source was retried after each
            // failure at most roughly once every 25 ms, not in a tight loop.
            Assert.InRange(failed.Reads, 1, 20);
        }
    }
}
