/*
 * Chooses either a serial port at 4800 baud named by the first argument or an emulated receiver.
 * It runs protocol detection and blocks until detection finishes, and stops if no GPS device was
 * found. It then reads NMEA sentences for the number of seconds given by the second argument, six
 * by default, and prints each one. It also decodes $GPRMC sentences into time, position, speed in
 * knots and bearing.
 */
using System;
using System.Globalization;
using System.IO;
using TorveLin.Gps.Emulators;
using TorveLin.Gps.Nmea;
using TorveLin.IO;
using TorveLin.IO.Serial;

namespace GpsDemo
{
    /// <summary>
    /// Detects the protocol of a GPS device and prints what it sends for a few seconds: an
    /// emulated Garmin eTrex Vista, or the serial port given as argument.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Device device;
            if (args.Length > 0)
                device = new SerialDevice(args[0], BaudRate.Baud4800);
            else
                device = new VirtualDevice(new GarminEtrexVistaNmeaEmulator());

            // Reports every failure raised during detection, and the sender is the device that
            // failed.
            Devices.DeviceDetectionExceptionOccurred += delegate(object sender, TorveLin.ExceptionEventArgs e)
            {
                Console.WriteLine("Detection on {0} failed: {1}", sender, e.Exception.Message);
            };
            Console.WriteLine("Detecting the protocol of {0}...", device);
            device.DetectProtocol();
            device.WaitForProtocolDetection();
            Console.WriteLine("IsGpsDevice: {0}, Protocol: {1}", device.IsGpsDevice, device.Protocol);
            if (!device.IsGpsDevice)
                return;

            // The cast assumes detection found NMEA, and the parsing stream reads from a hardware
            // stream opened just for it.
            NmeaStream stream = (NmeaStream)device.GetParsingStream();
            stream.BaseStream = device.GetHardwareStream();
            // The invariant culture makes "2.5" mean two and a half seconds on any locale.
            DateTime end = DateTime.UtcNow.AddSeconds(args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 6);
            while (DateTime.UtcNow < end)
            {
                NmeaSentence sentence = stream.ReadSentence();
                Console.WriteLine(sentence);
                // Words[0] is the sentence identifier with its leading '$'.
                if (sentence.Words[0] == "$GPRMC")
                {
                    GprmcSentence rmc = new GprmcSentence(sentence.Value);
                    Console.WriteLine("  {0:HH:mm:ss} UTC  {1}  {2:0.0} knots  bearing {3:0.0}",
                        rmc.UtcDateTime, rmc.Position, rmc.Speed.ToKnots().Value, rmc.Bearing.DecimalDegrees);
                }
            }
            stream.Close();
        }
    }
}
