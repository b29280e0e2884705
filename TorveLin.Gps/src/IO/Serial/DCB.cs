/*
 * Mirrors the native DCB serial-settings record field for field in sequential layout, so it can be
 * handed by reference to SetCommState. Each bit field packed inside Flags is exposed as a uint
 * property. Every getter shifts Flags right and masks the result; every setter clears its own bits
 * with an inverted mask, then ORs in the value shifted into place.
 */
using System.Runtime.InteropServices;

namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Defines the DCB structure, which defines the control setting for a serial communications device.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct DCB {
		public int DCBlength;
		public uint BaudRate;
		public uint Flags;
		public ushort wReserved;
		public ushort XonLimit;
		public ushort XoffLimit;
		public byte ByteSize;
		public byte Parity;
		public byte StopBits;
		public sbyte XonChar;
		public sbyte XoffChar;
		public sbyte ErrorChar;
		public sbyte EofChar;
		public sbyte EvtChar;
		public ushort wReserved1; // Reserved; do not use.

		public uint Binary {
			get {
				return Flags & 0x00000001;
			}
			set {
				// The value is not masked before the OR, so it must be 0 or 1: setting 2 here
				// would set bit 1, which fParity reads.
				Flags = (Flags & 0xFFFFFFFE) | value;
			}
		}

		public uint fParity {
			get {
				return ((Flags >> 1) & 0x00000001);
			}
			set {
				Flags = (Flags & 0xFFFFFFFD) | (value << 1);
			}
		}

		public uint OutxCtsFlow {
			get {
				return ((Flags >> 2) & 0x00000001);
			}
			set {
				Flags = (Flags & 0xFFFFFFFB) | (value << 2);
			}
		}

		public uint OutxDsrFlow {
			get {
				return ((Flags >> 3) & 0x00000001);
			}
			set {
				Flags = (Flags & 0xFFFFFFF7) | (value << 3);
			}
		}

		public uint DtrControl {
			get {
				// Two-bit field in bits 4–5, so it reads as 0–3; for example, Flags 0x30 gives 3.
				return ((Flags >> 4) & 0x00000003);
			}
			set {
				// 0xFFFFFFCF clears bits 4 and 5 together, so the old two-bit value is fully
				// replaced before the new one is ORed in.
				Flags = (Flags & 0xFFFFFFCF) | (value << 4);
			}
		}

		public uint DsrSensitivity {
			get {
				return ((Flags >> 6) & 0x00000001);
			}
			set {
				Flags = (Flags & 0xFFFFFFBF) | (value << 6);
			}
		}
		public uint TXContinueOnXoff {
			get {
				return ((Flags >> 7) & 0x00000001);
			}
			set {
				Flags = (Flags & 0xFFFFFF7F) | (value << 7);
			}
		}

		public uint OutX {
			get {
				return ((Flags >> 8) & 0x00000001);
			}
			set {
				Flags = (Flags & 0xFFFFFEFF) | (value << 8);
			}
		}

		public uint InX {
			get {
				return ((Flags >> 9) & 0x00000001);
			}
			set {
				Flags = (Flags & 0xFFFFFDFF) | (value << 9);
			}
		}

		public uint fErrorChar {
			get {
				return ((Flags >> 10) & 0x00000001);
			}
			set {
				Flags = (Flags & 0xFFFFFBFF) | (value << 10);
			}
		}

		public uint Null {
			get {
				return ((Flags >> 11) & 0x00000001);
			}
			set {
				Flags = (Flags & 0xFFFFF7FF) | (value << 11);
			}
		}

		public uint RtsControl {
			get {
				// Another two-bit field, in bits 12–13, reading 0–3; for example, Flags 0x2000
				// gives 2.
				return ((Flags >> 12) & 0x00000003);
			}
			set {
				Flags = (Flags & 0xFFFFCFFF) | (value << 12);
			}
		}

		public uint AbortOnError {
			get {
				return ((Flags >> 14) & 0x00000001);
			}
			set {
				// Bit 14 is the highest bit any property here touches, so bits 15 and up of Flags
				// keep whatever they already held.
				Flags = (Flags & 0xFFFFBFFF) | (value << 14);
			}
		}
	}
}
