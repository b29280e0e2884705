using System;
using System.IO;
using System.Text;
using System.Threading;

namespace TorveLin.Gps.Nmea
{
	/// <summary>
	/// Reads NMEA sentences from the stream of a device. Read passes the device's bytes on, and
	/// ReadSentence gives the next whole sentence.
	/// </summary>
	public sealed class NmeaStream : Stream
	{
		private static TimeSpan pDefaultReadTimeout = TimeSpan.FromSeconds(5);

		private Stream pBaseStream;
		private StringBuilder pPending = new StringBuilder();
		private byte[] pBuffer = new byte[256];

		/// <summary>
		/// How long ReadSentence waits for a sentence before it gives up.
		/// </summary>
		public static TimeSpan DefaultReadTimeout
		{
			get { return pDefaultReadTimeout; }
			set { pDefaultReadTimeout = value; }
		}

		/// <summary>The device stream the sentences come from.</summary>
		public Stream BaseStream
		{
			get { return pBaseStream; }
			set { pBaseStream = value; }
		}

		/// <summary>
		/// The next sentence, from the last "$" of a line to its end; text before it is skipped. A
		/// device stream that has nothing to read yet (0 or -1) is asked again until
		/// DefaultReadTimeout has passed, and then TimeoutException is thrown.
		/// </summary>
		public NmeaSentence ReadSentence()
		{
			DateTime deadline = DateTime.UtcNow.Add(pDefaultReadTimeout);
			while (true)
			{
				string text = pPending.ToString();
				int end = text.IndexOf('\n');
				if (end >= 0)
				{
					pPending.Remove(0, end + 1);
					int start = text.LastIndexOf('$', end);
					if (start >= 0)
						return NmeaSentence.Parse(text.Substring(start, end - start));
					continue;
				}
				if (DateTime.UtcNow > deadline)
					throw new TimeoutException("No NMEA sentence was read within " + pDefaultReadTimeout + ".");
				int count = pBaseStream.Read(pBuffer, 0, pBuffer.Length);
				if (count > 0)
					pPending.Append(Encoding.ASCII.GetString(pBuffer, 0, count));
				else
					Thread.Sleep(10);
			}
		}

		public override bool CanRead
		{
			get { return pBaseStream.CanRead; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return pBaseStream.CanWrite; }
		}

		public override long Length
		{
			get { return pPending.Length + pBaseStream.Length; }
		}

		public override long Position
		{
			get { throw new NotSupportedException("NMEA streams cannot seek."); }
			set { throw new NotSupportedException("NMEA streams cannot seek."); }
		}

		/// <summary>
		/// Gives the text ReadSentence has taken but not returned first, then the device's bytes.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (pPending.Length == 0)
				return pBaseStream.Read(buffer, offset, count);
			int length = Math.Min(count, pPending.Length);
			Encoding.ASCII.GetBytes(pPending.ToString(0, length), 0, length, buffer, offset);
			pPending.Remove(0, length);
			return length;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			pBaseStream.Write(buffer, offset, count);
		}

		public override void Flush()
		{
			pBaseStream.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException("NMEA streams cannot seek.");
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException("NMEA streams cannot change their length.");
		}

		public override void Close()
		{
			if (pBaseStream != null)
				pBaseStream.Close();
			base.Close();
		}
	}
}
