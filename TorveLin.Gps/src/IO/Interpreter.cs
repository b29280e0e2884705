using System;
using System.IO;

namespace TorveLin.IO
{
    /// <summary>
    /// Understands one protocol: recognizes devices that speak it and reads their stream.
    /// </summary>
    public abstract class Interpreter : IDisposable
    {
        private Stream pBaseStream;

        /// <summary>The device stream the interpreter reads.</summary>
        public Stream BaseStream
        {
            get { return pBaseStream; }
            set { pBaseStream = value; }
        }

        /// <summary>The name of the protocol, such as "NMEA-0183".</summary>
        public abstract string Protocol { get; }

        /// <summary>The name of the device as the protocol reports it.</summary>
        public virtual string DeviceName
        {
            get { return Protocol + " Device"; }
        }

        /// <summary>The type of Stream that parses this protocol.</summary>
        public abstract Type ParsingType { get; }

        /// <summary>
        /// Opens the device's hardware stream and tells whether the device speaks this protocol.
        /// </summary>
        public abstract DeviceRecognitionResult IsDeviceRecognizable(Device device);

        /// <summary>Closes the base stream and lets the interpreter go.</summary>
        public void Dispose()
        {
            if (pBaseStream != null)
                pBaseStream.Close();
            DisposeWithoutClosingStream();
        }

        /// <summary>Lets the interpreter go while the base stream stays open for others.</summary>
        public void DisposeWithoutClosingStream()
        {
            pBaseStream = null;
        }
    }
}
