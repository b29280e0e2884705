/*
 * Packs an inquiry request into an 8-byte buffer in the inherited m_data field: Lap fills bytes
 * 0–3, Length bytes 4–5 and Responses bytes 6–7, each written and read through BitConverter in the
 * host's byte order.
 */
using System;

namespace TorveLin.IO.Bluetooth {
	class BTHNS_INQUIRYBLOB : BTHNS_BLOB {
		public BTHNS_INQUIRYBLOB(short length, short responses) {
			// The buffer is allocated before the setters below run, because each setter copies
			// into it.
			this.m_data = new byte[8];
			this.Lap = 0x9E8B33;
			this.Length = length;
			this.Responses = responses;
		}

		public uint Lap {
			get {
				return BitConverter.ToUInt32(this.m_data, 0);
			}
			set {
				BitConverter.GetBytes(value).CopyTo(this.m_data, 0);
			}
		}

		public short Length {
			get {
				return BitConverter.ToInt16(this.m_data, 4);
			}
			set {
				BitConverter.GetBytes(value).CopyTo(this.m_data, 4);
			}
		}

		public short Responses {
			get {
				return BitConverter.ToInt16(this.m_data, 6);
			}
			set {
				BitConverter.GetBytes(value).CopyTo(this.m_data, 6);
			}
		}
	}
}
