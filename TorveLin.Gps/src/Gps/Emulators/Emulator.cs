using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

using TorveLin;
using TorveLin.IO;
using TorveLin.IO.Serial;
using System.Collections;
using System.Globalization;

namespace TorveLin.Gps.Emulators
{
    /// <summary>
    /// Represents the capability to emulate a GPS satellite device.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Programmers wishing to test their GPS integration prior to purchasing
    /// a GPS device for use can utilize any of the <see cref="Emulator"/> 
    /// implementations present in this library.  Future versions of the library
    /// may implement more protocol emulators as time and resources permit.
    /// </para>
    /// </remarks>
    public abstract class Emulator : Stream
    {
        #region Private Declarations

        private const int MaximumGracefulShutdownTime = 2000; // 2 seconds

        private bool pIsOpen;
        private bool pIsDisposed;

        private Thread EmulationThread; // Thread in which the emulation occurs

        private string pThreadName;

        private Queue pIncomingStream = new Queue(512, 2.0f);
        private Queue pOutgoingStream = new Queue(512, 2.0f);
        private int pOutgoingBufferSize = 16384; // 16KB

        private ManualResetEvent EmulationWaitHandle = new ManualResetEvent(true);
        private static Random Generator = new Random(DateTime.Now.Millisecond);

        // Emulator instance defaults
        private BaudRate pBaudRate = BaudRate.Baud4800;
        private Distance pAltitude = new Distance(400.0, DistanceUnit.Foot).ToLocalUnitType();
        private Azimuth pBearing = Azimuth.Empty;
        private DateTime pUtcDateTime = DateTime.UtcNow;
        private Position pPosition = Devices.CurrentPosition;
        private Speed pSpeed = new Speed(20.0, SpeedUnit.MilesPerHour).ToLocalUnitType();
        private int RouteIndex;
        private bool pAllowRandomRoutes = true;
        private PositionCollection pRoute = new PositionCollection();
        private GeographicRectangle pRouteBoundary = GeographicRectangle.Maximum;
        private ThreadPriority pThreadPriority = ThreadPriority.BelowNormal;

        // Locking objects
        private object ControlSyncRoot = new object();

        #endregion
        #region Construction and Finalization

        /// <summary>
        /// Initializes a new instance of the <see cref="Emulator"/> class.
        /// </summary>
        /// <param name="threadName">
        /// Name of the emulation thread.
        /// </param>
        protected Emulator(string threadName)
        {
            pThreadName = threadName;
            RandomizeRoute();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Emulator"/> class.
        /// </summary>
        protected Emulator()
            : this("Untitled GPS Device Emulator")
        {
            // Continue on the the parameterized type
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="Emulator"/> class.
        /// </summary>
        ~Emulator()
        {
            Close();
        }

        #endregion
        #region Opening Methods

        /// <summary>
        /// Begins emulating the protocol used by the device.
        /// </summary>
        private void Open()
        {
            if (pIsOpen) { return; } // Don't get our wires crossed

            lock (ControlSyncRoot)
            {
                if (pIsOpen) { return; } // Another thread opened it while this one waited

                Initialize();

                try
                {
                    // Try to create the emulation thread
                    EmulationThread = new Thread(new ThreadStart(EmulationThreadProc));

                    if (Environment.OSVersion.Platform == PlatformID.WinCE)
                    {
                        EmulationThread.Priority = pThreadPriority;
                    }

                    EmulationThread.Name = Name;
                    EmulationThread.IsBackground = true;
                    pIsOpen = true;
                    EmulationWaitHandle.Reset();
                    EmulationThread.Start();
                    EmulationWaitHandle.WaitOne();
                    EmulationWaitHandle.Reset();
                }
                catch (Exception ex)
                {
                    throw new EmulatorException("The device emulation thread was unable to start.", ex);
                }
            }
        }

        /// <summary>
        /// Initializes the device emulation instance.
        /// </summary>
        /// <remarks>
        /// When overriding the <see cref="Initialize"/> method, it is important
        /// to first call the base class implementation to guarantee correct
        /// operation of the derived device emulation class.
        /// </remarks>
        protected virtual void Initialize()
        {
            // Do nothing; just let inheritors do work if they need to
        }

        /// <summary>
        /// Performs one pass of the protocol emulation.
        /// </summary>
        protected abstract void OnEmulation();

        /// <summary>
        /// Returns an error indicating that asynchronous read operations are
        /// not available for GPS device emulation Streams.
        /// </summary>
        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            throw new NotSupportedException("GPS device emulators do not support asynchronous read operations.");
        }

        /// <summary>
        /// Returns an error indicating that asynchronous write operations are
        /// not available for GPS device emulation Streams.
        /// </summary>
        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            throw new NotSupportedException("GPS device emulators do not support asynchronous write operations.");
        }

        /// <summary>
        /// Causes the emulator to spawn a thread invoking the
        /// <see cref="EmulationThreadProc"/> method.
        /// </summary>
        private void EmulationThreadProc()
        {
            try
            {
                try
                {
                    EmulationWaitHandle.Set();
                    while (pIsOpen && !pIsDisposed)
                    {
                        // Change in priority detected
                        if (EmulationThread.Priority != pThreadPriority) EmulationThread.Priority = pThreadPriority;

                        // Get the current UTC DateTime
                        var elapsed = DateTime.UtcNow - pUtcDateTime;
                        pUtcDateTime = DateTime.UtcNow;

                        // Get the upcoming bearing to the next route point
                        pBearing = pPosition.BearingTo(pRoute[RouteIndex]);

                        // Randomize our actions somewhat; the generator is shared by all emulators
                        int action;
                        lock (Generator)
                            action = Generator.Next(5);
                        switch (action)
                        {
                            case 1: // Increase altitude
                                pAltitude = pAltitude.Add(new Distance(1.0, DistanceUnit.Foot)).ToLocalUnitType();
                                break;

                            case 2: // Decrease altitude
                                pAltitude = pAltitude.Subtract(new Distance(1.0, DistanceUnit.Foot)).ToLocalUnitType();
                                break;

                            case 3: // Increase speed
                                pSpeed = pSpeed.Add(new Speed(0.5, SpeedUnit.MilesPerHour)).ToLocalUnitType();
                                break;

                            case 4: // Decrease speed
                                pSpeed = pSpeed.Subtract(new Speed(0.5, SpeedUnit.MilesPerHour)).ToLocalUnitType();
                                break;
                        }

                        // Now translate the device by the current speed
                        pPosition = pPosition.TranslateTo(pBearing, this.Speed.ToDistance(elapsed));

                        // Detect whether or not we have reached our target; if so, then raise the event and keep going
                        if (pPosition.Equals(pRoute[RouteIndex], 3.0))
                        {
                            OnWaypointReached(new PositionEventArgs(pRoute[RouteIndex]));
                            RouteIndex++;
                            if (RouteIndex >= pRoute.Count) RouteIndex = 0;
                        }

                        try
                        {
                            OnEmulation();
                        }
                        catch (Exception ex)
                        {
                            OnEmulationException(new ExceptionEventArgs(ex));
                        }
                        finally
                        {
                            Thread.Sleep(250);
                            Thread.Sleep(0);
                        }
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // Ignore this exception, which occurs if the thread is aborted during shutdown.
                }
                catch
                {
                    throw;
                }
            }
            finally
            {
                if (EmulationWaitHandle.Handle != new IntPtr(-1))
                {
                    try
                    {
                        EmulationWaitHandle.Set();
                    }
                    catch (System.ObjectDisposedException)
                    {
                    }
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a generic string describing the type of protocol emulated.
        /// </summary>
        /// <value>
        /// Inheritors override this property to describe the protocol.
        /// </value>
        public abstract string Protocol
        {
            get;
        }

        /// <summary>
        /// Gets or sets the allowed minimum priority of the emulation threads.
        /// </summary>
        /// <value>
        /// Defaults to <see cref="ThreadPriority.BelowNormal"/>.
        /// </value>
        /// <remarks>
        /// The threading behavior of the emulator was implemented to work
        /// "out of the box"; however, it's important to realize that on
        /// a faster platform (say a fast PC), the threadproc will run substantially
        /// faster, creating an unrealistic environment.
        /// </remarks>
        public ThreadPriority ThreadPriority
        {
            get
            {
                return pThreadPriority;
            }
            set
            {
                pThreadPriority = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="BaudRate"/> in which the emulator
        /// is set to emulate.
        /// </summary>
        /// <value>
        /// Defaults to <see cref="BaudRate.Baud4800"/>.
        /// </value>
        public virtual BaudRate BaudRate
        {
            get
            {
                return pBaudRate;
            }
            set
            {
                pBaudRate = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the emulated device.
        /// </summary>
        /// <value>
        /// This name is also used as the name of the emulation thread.
        /// </value>
        public virtual string Name
        {
            get
            {
                return pThreadName;
            }
            set
            {
                pThreadName = value;
            }
        }

        #endregion
        #region Stream Implementation

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether
        /// the stream supports reading.
        /// </summary>
        /// <value>Returns <b>true</b> or <b>false</b>.</value>
        public override bool CanRead
        {
            get
            {
                if (pIsDisposed)
                {
                    return false;
                }
                else
                {
                    if (!pIsOpen) Open();
                    return pIsOpen;
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether
        /// the stream supports writing.
        /// </summary>
        /// <value>Returns <b>true</b> or <b>false</b>.</value>
        public override bool CanWrite
        {
            get
            {
                if (pIsDisposed)
                {
                    return false;
                }
                else
                {
                    if (!pIsOpen) Open();
                    return pIsOpen;
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether
        /// the stream supports seeking.
        /// </summary>
        /// <value>
        /// <para>
        /// Always returns <b>false</b>.
        /// </para>
        /// </value>
        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// When overridden in a derived class, closes the current stream and
        /// releases any resources associated with the current stream.
        /// </summary>
        override public void Close()
        {
            if (pIsDisposed)
            {
                return;
            }

            pIsDisposed = true;

            GC.SuppressFinalize(this);

            lock (ControlSyncRoot)
            {
                pIsOpen = false;
                try
                {
                    if (EmulationThread != null)
                    {
                        // Wait no more than the maximum graceful shutdown time for detachment
                        if (!EmulationThread.Join(MaximumGracefulShutdownTime))
                        {
                            // Kill the thread, it just won't go away
                            EmulationThread.Abort();
                        }
                    }

                    if (EmulationWaitHandle.Handle != new IntPtr(-1))
                    {
                        if (!pIsDisposed)
                        {
                            try
                            {
                                EmulationWaitHandle.Set();
                            }
                            catch (System.ObjectDisposedException) { }
                        }
                    }
                }
                catch
                {
                    // ignored
                }

                if (EmulationWaitHandle.Handle != new IntPtr(-1))
                {
                    try
                    {
                        EmulationWaitHandle.Close();
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// Returns an error indicating that asynchronous read operations are
        /// not available for GPS device emulation Streams.
        /// </summary>
        public override int EndRead(IAsyncResult asyncResult)
        {
            throw new NotSupportedException("GPS device emulators do not support asynchronous read operations.");
        }

        /// <summary>
        /// Returns an error indicating that asynchronous write operations are
        /// not available for GPS device emulation Streams.
        /// </summary>
        public override void EndWrite(IAsyncResult asyncResult)
        {
            throw new NotSupportedException("GPS device emulators do not support asynchronous write operations.");
        }

        /// <summary>
        /// When overridden in a derived class, clears all buffers for this
        /// stream and causes any buffered data to be written to the underlying
        /// device.
        /// </summary>
        /// <remarks>
        /// Does not perform any operations as the emulator updates its buffers
        /// automatically.
        /// </remarks>
        public override void Flush()
        {
            // do nothing
        }

        /// <summary>
        /// When overridden in a derived class, gets the length in bytes of the
        /// stream.
        /// </summary>
        /// <returns>
        /// A long value representing the length of the stream in bytes.
        /// </returns>
        public override long Length
        {
            get
            {
                if (pIsDisposed)
                {
                    return 0;
                }
                else
                {
                    if (!pIsOpen) Open();
                    return pOutgoingStream.Count;
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets or sets the position within
        /// the current stream.
        /// </summary>
        /// <value>
        /// <para>
        /// Since true seeking is not possible with the GPS device emulator, the 
        /// getter of this property always returns zero and the setter throws
        /// an <see cref="IOException"/>.
        /// </para>
        /// </value>
        /// <remarks>
        /// This property is usually implemented by streams allowing seek
        /// operations in which are file, memory, pipe, network and other
        /// subtypes of streams.
        /// </remarks>
        public override long Position
        {
            get
            {
                return 0;
            }
            set
            {
                throw (new IOException("Seek operations are not supported by GPS device emulator streams."));
            }
        }

        /// <summary>
        /// Reads a number of bytes from the current stream and advances the
        /// position within the stream by the number of bytes read.
        /// </summary>
        /// <param name="buffer">
        /// An array of bytes. When this method returns, the buffer contains the
        /// specified byte array with the values between
        /// <paramref name="offset"/> and (<paramref name="offset"/> +
        /// <paramref name="count"/> -1) replaced by the bytes read from the
        /// current source.
        /// </param>
        /// <param name="offset">
        /// The zero-based byte offset in <paramref name="buffer"/> at which to
        /// begin storing the data read from the current stream.
        /// </param>
        /// <param name="count">
        /// The maximum number of bytes to be read from the current stream.
        /// </param>
        /// <returns>
        /// The total number of bytes read into the buffer. This might be less
        /// than the number of bytes requested if that number of bytes are not
        /// currently available, or -1 if no data is currently available.
        /// </returns>
        /// <remarks>
        /// This method simulates the reading of GPS-related data from the
        /// outgoing stream.  The outgoing stream is filled by the emulation
        /// pass as the device moves along its route.
        /// </remarks>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (pIsDisposed)
            {
                // Since this member is overriden, we simply defer to
                // the same error as if we were .NET code.
                throw new ObjectDisposedException(this.GetType().ToString(), "Read operations are not allowed because the emulation stream has been closed.");
            }
            else
            {
                if (!pIsOpen) Open();
            }

            int bytesread = 0;

            lock (pOutgoingStream.SyncRoot)
            {
                if (pOutgoingStream.Count == 0) { return -1; }
                
                for (int i = 0; i < count && pOutgoingStream.Count > 0; i++)
                {
                    buffer[i + offset] = (byte)pOutgoingStream.Dequeue();
                    bytesread++;
                }
            }
            Thread.Sleep(0);
            return bytesread;
        }

        /// <summary>
        /// Reads a byte from the current stream and advances the position
        /// within the stream by one byte, or returns -1 if at the end of the
        /// stream.
        /// </summary>
        /// <returns>
        /// <para>
        /// The unsigned byte cast to an <see cref="Int32"/>, or -1 if at the
        /// end of the stream.
        /// </para>
        /// </returns>
        /// <remarks>
        /// This method simulates the reading of GPS-related data from the
        /// outgoing stream.  The outgoing stream is filled by the emulation
        /// pass as the device moves along its route.
        /// </remarks>
        public override int ReadByte()
        {
            if (pIsDisposed)
            {
                // Since this member is overriden, we simply defer to
                // the same error as if we were .NET code.
                throw new ObjectDisposedException(this.GetType().ToString(), "Read operations are not allowed because the emulation stream has been closed.");
            }
            else
            {
                if (!pIsOpen) Open();
            }

            int result;
            lock (pOutgoingStream.SyncRoot)
            {
                if (pOutgoingStream.Count == 0) { return -1; }
                result = (byte)pOutgoingStream.Dequeue();
            }
            return result;
        }


        /// <summary>
        /// When overridden in a derived class, sets the position within the
        /// current stream.
        /// </summary>
        /// <param name="offset">
        /// A byte offset relative to the origin parameter.
        /// </param>
        /// <param name="origin">
        /// A value of type <see cref="SeekOrigin"/> indicating the reference
        /// point used to obtain the new position.
        /// </param>
        /// <returns>
        /// <para>
        /// This method always throws an <see cref="IOException"/>.
        /// </para>
        /// </returns>
        /// <remarks>
        /// This method usually throws an <see cref="IOException"/> if the
        /// derived stream does not support seeking.
        /// </remarks>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw (new IOException("Seek operations are not supported by GPS device emulator streams."));
        }

        /// <summary>
        /// When overridden in a derived class, sets the length of the current
        /// stream.
        /// </summary>
        /// <param name="value">
        /// The desired length of the current stream in bytes.  This value is
        /// ignored by the GPS device emulator as it controls the length of the
        /// stream independently.
        /// </param>
        public override void SetLength(long value)
        {
            throw new EmulatorException("The length of the stream is controlled automatically by the emulator.");
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        /// <returns>
        /// A String that represents the current Object.
        /// </returns>
        public override string ToString()
        {
            return this.ToString("G", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Returns a String that represents the current Object using the format
        /// and information specified.
        /// </summary>
        /// <param name="format">
        /// One of several following invariant strings defining the format to
        /// use (following MSDN conventions) to format the instance as a
        /// string value.
        /// </param>
        /// <param name="formatProvider">
        /// Usually an instance of <see cref="CultureInfo"/>, but may be any
        /// object that implements the <see cref="IFormatProvider"/> interface.
        /// </param>
        /// <returns>
        /// A string-based representation of the current object.
        /// </returns>
        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            return "GPS Device Emulator";
        }

        /// <summary>
        /// When overridden in a derived class, writes a sequence of bytes to
        /// the current stream and advances the position within this stream by
        /// the number of bytes written.
        /// </summary>
        /// <param name="buffer">
        /// An array of bytes. This method writes
        /// <paramref name="count"/> bytes from
        /// <paramref name="buffer"/> to the current
        /// stream.
        /// </param>
        /// <param name="offset">
        /// The zero-based byte offset in <paramref name="buffer"/>
        /// at which to begin copying bytes to the current stream.
        /// </param>
        /// <param name="count">
        /// The number of bytes to be written to the current stream.
        /// </param>
        /// <remarks>
        /// This method simulates the writing of the outgoing data to the
        /// incoming querying stream.
        /// </remarks>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (pIsDisposed)
            {
                // Since this member is overriden, we simply defer to
                // the same error as if we were .NET code.
                throw new IOException("Read operations are not allowed because the emulation stream has been closed.");
            }
            else
            {
                if (!pIsOpen) Open();
            }

            lock (pIncomingStream.SyncRoot)
            {
                for (int i = 0; i < count; i++)
                    pIncomingStream.Enqueue(buffer[offset + i]);
            }
            Thread.Sleep(0);
        }

        /// <summary>
        /// Writes a byte to the current position in the stream and advances the
        /// position within the stream by one byte.
        /// </summary>
        /// <param name="value">
        /// The byte to write to the stream.
        /// </param>
        /// <remarks>
        /// This method simulates the writing of an incoming query byte to the
        /// incoming querying stream.
        /// </remarks>
        public override void WriteByte(byte value)
        {
            if (pIsDisposed)
            {
                // Since this member is overriden, we simply defer to
                // the same error as if we were .NET code.
                throw new IOException("Read operations are not allowed because the emulation stream has been closed.");
            }
            else
            {
                if (!pIsOpen) Open();
            }

            lock (pIncomingStream.SyncRoot)
            {
                pIncomingStream.Enqueue(value);
            }
            Thread.Sleep(0);
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Gets the actual queue comprised of the incoming data.
        /// </summary>
        /// <value>
        /// A <see cref="Queue"/> object.
        /// </value>
        protected Queue IncomingStream
        {
            get
            {
                return pIncomingStream;
            }
        }

        /// <summary>
        /// Gets the actual queue comprised of the outgoing data.
        /// </summary>
        /// <value>
        /// A <see cref="Queue"/> object.
        /// </value>
        protected Queue OutgoingStream
        {
            get
            {
                return pOutgoingStream;
            }
        }

        /// <summary>
        /// Writes to the outgoing client buffer.
        /// </summary>
        /// <param name="buffer">
        /// The <see cref="Byte"/> array to write to the client.
        /// </param>
        protected void WriteToClient(byte[] buffer)
        {
            this.WriteToClient(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Writes to the outgoing client buffer.
        /// </summary>
        /// <param name="buffer">
        /// The <see cref="Byte"/> array to write to the client.
        /// </param>
        /// <param name="offset">
        /// The offset in the buffer to begin running off the buffer bytes.
        /// </param>
        /// <param name="count">
        /// The count of the buffer bytes to write to the client.
        /// </param>
        protected void WriteToClient(byte[] buffer, int offset, int count)
        {
            lock (pOutgoingStream.SyncRoot)
            {
                if (pOutgoingStream.Count + count >= pOutgoingBufferSize) { return; }

                for (int i = 0; i < count; i++)
                {
                    pOutgoingStream.Enqueue(buffer[i + offset]);
                }
            }
            Thread.Sleep(0);
            int WaitTime = (int)(1000 / ((int)pBaudRate / 8.0) * count) - 100;
            if (WaitTime > 0) Thread.Sleep(Math.Min(WaitTime, 50));
        }

        /// <summary>
        /// Writes to the outgoing client buffer.
        /// </summary>
        /// <param name="buffer">
        /// The <see cref="String"/> to write to the client.
        /// </param>
        /// <remarks>
        /// This method will automatically convert the string using the 
        /// ACSII encoding schema.
        /// </remarks>
        protected void WriteToClient(string buffer)
        {
            this.WriteToClient(Encoding.ASCII.GetBytes(buffer));
        }

        /// <summary>
        /// Writes to the outgoing client buffer and adds a carriage return /
        /// line feed (ASCII value of 13 and 10) terminator.
        /// </summary>
        /// <param name="buffer">
        /// The <see cref="String"/> to write to the client.
        /// </param>
        /// <remarks>
        /// This method will automatically convert the string using the 
        /// ACSII encoding schema.
        /// </remarks>
        protected void WriteLineToClient(string buffer)
        {
            this.WriteToClient(Encoding.ASCII.GetBytes(buffer + "\r\n"));
        }

        /// <summary>
        /// Writes to the outgoing client buffer.
        /// </summary>
        /// <param name="packet">
        /// The <see cref="Packet"/> to write to the client.
        /// </param>
        /// <remarks>
        /// This method will automatically convert the packet using the
        /// proper protocol schema.
        /// </remarks>
        protected void WriteToClient(Packet packet)
        {
            this.WriteToClient(packet.GetBytes());
        }

        /// <summary>
        /// Reads from the incoming client buffer.
        /// </summary>
        /// <param name="buffer">
        /// A <see cref="Byte"/> array to place the read buffer.
        /// </param>
        /// <param name="offset">
        /// The offset in the buffer to start putting the buffered bytes.
        /// </param>
        /// <param name="count">
        /// The count of the buffer bytes to read from the client.
        /// </param>   
        /// <returns>
        /// The number of bytes read from the buffer.
        /// </returns>
        protected int ReadFromClient(byte[] buffer, int offset, int count)
        {
            lock (pIncomingStream.SyncRoot)
            {
                for (int i = 0; i < count; i++)
                {
                    buffer[i + offset] = (byte)pIncomingStream.Dequeue();
                }
            }

            Thread.Sleep(0);

            int WaitTime = (int)(1000 / ((int)pBaudRate / 8.0) * count);
            if (WaitTime > 0)
                Thread.Sleep(WaitTime);
            return count;
        }

        /// <summary>
        /// Creates a clone of the current instance and returns it.
        /// </summary>
        /// <returns>
        /// A an <see cref="Emulator"/> clone of the current instance.
        /// </returns>
        public virtual Emulator Clone()
        {
            return (Emulator)Activator.CreateInstance(this.GetType());
        }

        #endregion

        /// <summary>
        /// Gets or sets the size, in bytes, of the outgoing buffer..
        /// </summary>
        /// <value>
        /// <para>
        /// Defaults to 16384 bytes.
        /// </para>
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException">
        /// This exception is thrown if you set the value of this property to
        /// a number less than zero.
        /// </exception>
        public int OutgoingBufferSize
        {
            get
            {
                return pOutgoingBufferSize;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "An emulator's outgoing buffer size must be greater than zero.  A value of 16384 is the default.");
                else
                    pOutgoingBufferSize = value;
            }
        }

        /// <summary>
        /// Gets or sets whether or not <see cref="Emulator"/> instances using
        /// this instance are allowed to <see cref="RandomizeRoute"/> when
        /// reaching their <see cref="Route"/>.
        /// </summary>
        /// <value>
        /// <para>
        /// Defaults to <b>true</b>.
        /// </para>
        /// </value>
        public bool AllowRandomRoutes
        {
            get
            {
                return pAllowRandomRoutes;
            }
            set
            {
                if (pAllowRandomRoutes == value)
                    return;
                pAllowRandomRoutes = value;
                if (pAllowRandomRoutes) RandomizeRoute();
            }
        }

        /// <summary>
        /// Causes the current instance to randomize its route immediately.
        /// </summary>
        /// <value>
        /// <para>
        /// The preferred routing area is bounded by the <see cref="RouteBoundary"/> 
        /// property; however, any instance using a static route will not
        /// change its route area.
        /// </para>
        /// </value>
        /// <remarks>
        /// If an <see cref="Emulator"/> instance is set to
        /// <see cref="AllowRandomRoutes"/>, it will move to the first point
        /// of the new route.
        /// </remarks>
        public void RandomizeRoute()
        {
            PositionCollection routes = new PositionCollection(20);
            Position position = (CurrentPosition.IsEmpty) ? TorveLin.Position.Random(pRouteBoundary) : ((CurrentPosition.IsWithin(pRouteBoundary) == false) ? pRouteBoundary.Center : CurrentPosition);
            // Generate a route of 50 points, each one a number of random 200 meter steps from the last
            for (int i = 0; i < 50; i++)
            {
                for (int j = 0; j < 50; j++)
                {
                    position = position.TranslateTo(Azimuth.Random(), new Distance(200, DistanceUnit.Meters));
                    if (pRouteBoundary.IsOverlapping(position))
                        break; // stop as soon as the position lies within the boundary
                }
                // Add the point to the route
                routes.Add(position);
            }

            pRoute = routes;
            if (pAllowRandomRoutes)
                pPosition = pRoute[0];
        }

        private ExceptionEventHandler EmulationExceptionOccurredEvent;

        /// <summary>
        /// Occurs when the <see cref="Emulator"/> exhibits a fatal problem during
        /// its emulation.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The <see cref="Emulator"/> raises this event only when an attempt
        /// to call OnEmulation results in an exception.
        /// </para>
        /// </remarks>
        public event ExceptionEventHandler EmulationExceptionOccurred
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                EmulationExceptionOccurredEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                EmulationExceptionOccurredEvent -= value;
            }
        }

        /// <summary>
        /// Raises the <see cref="EmulationExceptionOccurred"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="ExceptionEventArgs"/> instance.
        /// </param>
        public virtual void OnEmulationException(ExceptionEventArgs e)
        {
            try 
            { 
              if (EmulationExceptionOccurredEvent != null) EmulationExceptionOccurredEvent(this, e); 
            } 
            catch { }
        }

        /// <summary>
        /// Gets an indication of whether or not the current <see cref="Emulator"/>
        /// instance is currently <b>open</b>.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return pIsOpen;
            }
        }

        /// <summary>
        /// Gets an indication of whether or not the current <see cref="Emulator"/>
        /// instance is currently <b>disposed</b>.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return pIsDisposed;
            }
        }

        /// <summary>
        /// Gets a copy of the current altitude of the <see cref="Emulator"/> instance.
        /// </summary>
        /// <value>
        /// <para>
        /// Defaults to 400 feet.
        /// </para>
        /// </value>
        public Distance Altitude
        {
            get
            {
                return pAltitude;
            }
            set
            {
                if (pAltitude.Equals(value))
                    return;
                pAltitude = value;
            }
        }

        /// <summary>
        /// Gets the projected bearing that the emulated device is moving.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This member returns the last calculated bearing from the device
        /// to its next route point.
        /// </para>
        /// </remarks>
        public Azimuth Bearing
        {
            get
            {
                return pBearing;
            }
        }

        private PositionEventHandler WaypointReachedEvent;

        /// <summary>
        /// Occurs when the emulated device reaches a point of its route.
        /// </summary>
        public event PositionEventHandler WaypointReached
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                WaypointReachedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                WaypointReachedEvent -= value;
            }
        }

        /// <summary>
        /// Raises the <see cref="WaypointReached"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="PositionEventArgs"/> instance.
        /// </param>
        protected void OnWaypointReached(PositionEventArgs e)
        {
            if (WaypointReachedEvent != null)
                DynamicEvent.Invoke(WaypointReachedEvent, this, e);
        }

        /// <summary>
        /// Gets the value that the GPS device's calibrated chronometer is returning.
        /// </summary>
        /// <value>A copy of a <see cref="DateTime"/> object representing the device's
        /// internal timepiece.</value>
        public DateTime UtcDateTime
        {
            get
            {
                return pUtcDateTime;
            }
        }

        /// <summary>
        /// Gets or sets the current geodetic <see cref="Position"/> of the
        /// current <see cref="Emulator"/> instance.
        /// </summary>
        /// <value>
        /// <para>
        /// Defaults to the current position of the current physical device's
        /// reported position as if the device is present (otherwise defaults
        /// to <see cref="Position.Empty"/>).
        /// </para>
        /// </value>
        public Position CurrentPosition
        {
            get
            {
                return pPosition;
            }
            set
            {
                if (pPosition.Equals(value)) { return; }
                pPosition = value;
            }
        }

        /// <summary>
        /// Gets the collection of <see cref="Position"/> objects defining the
        /// route in which the <see cref="Emulator"/> instance is traversing.
        /// </summary>
        /// <value>
        /// <para>
        /// Defaults to a random collection of <see cref="Position"/> objects
        /// within the bounds of the properties <see cref="RouteBoundary"/>.
        /// </para>
        /// </value>
        /// <remarks>
        /// This property returns a reference to the actual collection
        /// describing the route points of the emulator instance.
        /// </remarks>
        public PositionCollection Route
        {
            get
            {
                return this.pRoute;
            }
        }

        /// <summary>
        /// Gets or sets the rectangular geographic <see cref="GeographicRectangle"/>
        /// boundary in which route <see cref="Position"/> objects are to
        /// reside.
        /// </summary>
        /// <value>
        /// <para>
        /// Defaults to <see cref="GeographicRectangle.Maximum"/>.
        /// </para>
        /// </value>
        public GeographicRectangle RouteBoundary
        {
            get
            {
                return this.pRouteBoundary;
            }
            set
            {
                this.pRouteBoundary = value;
            }
        }

        /// <summary>
        /// Gets or sets the speed <see cref="Speed"/> in which the current instance
        /// is moving.
        /// </summary>
        /// <value>
        /// <para>
        /// Defaults to 20 miles per hour (local unit of measure).
        /// </para>
        /// </value>
        public Speed Speed
        {
            get
            {
                return pSpeed;
            }
            set
            {
                if (pSpeed.Equals(value))
                    return;
                pSpeed = value;
            }
        }
    }
}
