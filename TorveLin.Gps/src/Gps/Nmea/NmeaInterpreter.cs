using System;
using System.IO;
using TorveLin.IO;

namespace TorveLin.Gps.Nmea
{
	/// <summary>
	/// Understands NMEA-0183: a device speaks it when its stream yields a sentence with a valid
	/// checksum before NmeaStream.DefaultReadTimeout has passed.
	/// </summary>
	public sealed class NmeaInterpreter : Interpreter
	{
		public const string ProtocolName = "NMEA-0183";

		public override string Protocol
		{
			get { return ProtocolName; }
		}

		public override Type ParsingType
		{
			get { return typeof(NmeaStream); }
		}

		/// <summary>
		/// Reads the device's hardware stream; a recognized device's stream stays open in the
		/// result, any other is closed. An exception of the stream other than the timeout is
		/// passed on.
		/// </summary>
		public override DeviceRecognitionResult IsDeviceRecognizable(Device device)
		{
			Stream stream = device.GetHardwareStream();
			if (stream == null)
				return new DeviceRecognitionResult(false, null);

			bool isRecognized = false;
			try
			{
				NmeaStream sentences = new NmeaStream();
				sentences.BaseStream = stream;
				while (!isRecognized)
					isRecognized = sentences.ReadSentence().IsValid;
			}
			catch (TimeoutException)
			{
			}
			finally
			{
				if (!isRecognized)
					stream.Close();
			}
			return new DeviceRecognitionResult(isRecognized, isRecognized ? stream : null);
		}
	}
}
