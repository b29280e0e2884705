/*
 * Reads and writes a serial port through a Win32 comm handle opened by name. The constructor opens
 * the port for reading and writing, applies the baud rate and timeouts, and throws IOException if
 * any step fails, closing the handle when configuration fails. Read and Write go through
 * NativeMethods, using a temporary array when offset is nonzero. Length reports the bytes queued
 * for input, and seeking always throws.
 */
using System;
using System.IO;
using Microsoft.Win32.SafeHandles;

namespace TorveLin.IO.Serial
{
	/// <summary>
	/// A stream on a serial port at the given rate, eight data bits, no parity and one stop bit.
	/// A read waits at most half a second and may then return 0 bytes.
	/// </summary>
	public sealed class SerialStream : Stream
	{
		private const int ReadTimeoutMilliseconds = 500;
		private const int WriteTimeoutMilliseconds = 5000;

		private SafeFileHandle pHandle;
		private string pPortName;

		public SerialStream(string portName, BaudRate baudRate)
		{
			pPortName = portName;
			pHandle = NativeMethods.CreateFile(portName, SerialMode.GenericRead | SerialMode.GenericWrite,
				SerialShareMode.None, IntPtr.Zero, SerialCreationDisposition.OpenExisting, SerialFileAttributes.Normal, IntPtr.Zero);
			// CreateFile wraps a failed open too, so validity is tested here.
			if (pHandle.IsInvalid)
				throw new IOException("The serial port " + portName + " could not be opened.");

			DCB dcb = new DCB();
			// SetCommState expects DCBlength set to the structure's marshalled size.
			dcb.DCBlength = System.Runtime.InteropServices.Marshal.SizeOf(typeof(DCB));
			dcb.BaudRate = (uint)baudRate;
			// Win32 serial drivers support only binary mode.
			dcb.Binary = 1;
			dcb.ByteSize = 8;
			dcb.Parity = (byte)Parity.None;
			dcb.StopBits = 0; // ONESTOPBIT
			SerialTimeouts timeouts = new SerialTimeouts();
			// Fields left unset stay zero, so the read and write timeouts are each a fixed total,
			// whatever the byte count.
			timeouts.ReadTotalTimeoutConstant = ReadTimeoutMilliseconds;
			timeouts.WriteTotalTimeoutConstant = WriteTimeoutMilliseconds;
			if (!NativeMethods.SetCommState(pHandle, ref dcb) || !NativeMethods.SetCommTimeouts(pHandle, ref timeouts))
			{
				// A throwing constructor leaves no object for callers to close, so the handle is
				// released here.
				pHandle.Close();
				throw new IOException("The serial port " + portName + " could not be set to " + (int)baudRate + " baud.");
			}
		}

		public string PortName
		{
			get { return pPortName; }
		}

		public override bool CanRead
		{
			get { return !pHandle.IsClosed; }
		}

		public override bool CanWrite
		{
			get { return !pHandle.IsClosed; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		/// <summary>The bytes waiting in the port's input queue.</summary>
		public override long Length
		{
			get
			{
				uint errors;
				COMSTAT status;
				if (!NativeMethods.ClearCommError(pHandle, out errors, out status))
					throw new IOException("The state of the serial port " + pPortName + " could not be read.");
				// ClearCommError also clears pending line errors as a side effect.
				return status.InQue;
			}
		}

		public override long Position
		{
			get { throw new NotSupportedException("Serial streams cannot seek."); }
			set { throw new NotSupportedException("Serial streams cannot seek."); }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (pHandle.IsClosed)
				throw new ObjectDisposedException("SerialStream");
			// Example: offset 10, count 5 and 3 bytes arriving fill a temporary array, and then 3
			// bytes are copied into buffer[10..12].
			byte[] data = offset == 0 ? buffer : new byte[count];
			uint read;
			if (!NativeMethods.ReadFile(pHandle, data, (uint)count, out read, IntPtr.Zero))
				throw new IOException("The serial port " + pPortName + " could not be read.");
			if (data != buffer)
				Array.Copy(data, 0, buffer, offset, (int)read);
			// Zero means the read timeout passed with no data, not the end of the stream.
			return (int)read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (pHandle.IsClosed)
				throw new ObjectDisposedException("SerialStream");
			byte[] data = buffer;
			if (offset != 0)
			{
				data = new byte[count];
				Array.Copy(buffer, offset, data, 0, count);
			}
			uint written;
			// A partial write, as when the write timeout expires partway through, also throws.
			if (!NativeMethods.WriteFile(pHandle, data, (uint)count, out written, IntPtr.Zero) || written != count)
				throw new IOException("The serial port " + pPortName + " could not be written.");
		}

		public override void Flush()
		{
			NativeMethods.FlushFileBuffers(pHandle);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException("Serial streams cannot seek.");
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException("Serial streams have no length to set.");
		}

		public override void Close()
		{
			// Releases the port first; Stream.Close then finishes disposal.
			pHandle.Close();
			base.Close();
		}
	}
}
