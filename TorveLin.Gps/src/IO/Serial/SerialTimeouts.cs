using System.Runtime.InteropServices;

namespace TorveLin.IO.Serial
{
	/// <summary>
	/// The COMMTIMEOUTS structure contains information about the time-out parameters for communications operations.
	/// </summary>
	/// <remarks>All times are to be defined in milliseconds.</remarks>
	[StructLayout(LayoutKind.Sequential)]
	internal struct SerialTimeouts {
		/// <summary>
		/// Field order and sequential layout must match the native COMMTIMEOUTS, which is passed by
		/// ref to SetCommTimeouts. The total read timeout is multiplier × bytes requested +
		/// constant, for example 10 × 100 + 500 = 1500 ms.
		/// </summary>
		public int ReadIntervalTimeout;
		public int ReadTotalTimeoutMultiplier;
		public int ReadTotalTimeoutConstant;
		public int WriteTotalTimeoutMultiplier;
		public int WriteTotalTimeoutConstant;
		
		/// <summary>
		/// Multi-line text for diagnostics. Every line, including the last, ends with CRLF.
		/// </summary>
		public override string ToString() {
			return
				"ReadIntervalTimeout: " + this.ReadIntervalTimeout.ToString() + "\r\n" +
				"ReadTotalTimeoutMultiplier: " + this.ReadTotalTimeoutMultiplier.ToString() + "\r\n" +
				"ReadTotalTimeoutConstant: " + this.ReadTotalTimeoutConstant.ToString() + "\r\n" +
				"WriteTotalTimeoutMultiplier: " + this.WriteTotalTimeoutMultiplier.ToString() + "\r\n" +
				"WriteTotalTimeoutConstant: " + this.WriteTotalTimeoutConstant.ToString() + "\r\n";
		}
	}
}
