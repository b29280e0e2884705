/*
 * Identifies a GPS device by serial port name and baud rate. GetHardwareStream hands out the
 * stream kept from detection once, when the base Device has one, and otherwise opens a new
 * SerialStream on each call.
 */
using System;
using System.IO;

namespace TorveLin.IO.Serial
{
	/// <summary>
	/// A GPS device on a serial port.
	/// </summary>
	public sealed class SerialDevice : Device
	{
		private string pPortName;
		private BaudRate pBaudRate;
		private string pDeviceName;

		/// <summary>
		/// Example: Com4 becomes the port name "COM4:".
		/// </summary>
		public SerialDevice(CommunicationPort port, BaudRate baudRate)
			: this("COM" + (int)port + ":", baudRate)
		{
		}

		public SerialDevice(string portName, BaudRate baudRate)
		{
			pPortName = portName;
			pBaudRate = baudRate;
		}

		public string PortName
		{
			get { return pPortName; }
		}

		public BaudRate BaudRate
		{
			get { return pBaudRate; }
		}

		internal void SetDeviceName(string deviceName)
		{
			pDeviceName = deviceName;
		}

		/// <summary>
		/// Opens the port; a port that cannot be opened throws IOException.
		/// </summary>
		public override Stream GetHardwareStream()
		{
			if (this.IsImmediateNeedStreamAvailable)
			{
				// Cleared before returning, so only the first caller receives the kept stream.
				this.IsImmediateNeedStreamAvailable = false;
				return this.ImmediateNeedStream;
			}
			return new SerialStream(pPortName, pBaudRate);
		}

		public override string ToString()
		{
			// Until SetDeviceName supplies a name, a generic label is used.
			if (pDeviceName == null)
				return "Serial Device on " + pPortName;
			return pDeviceName + " on " + pPortName;
		}
	}
}
