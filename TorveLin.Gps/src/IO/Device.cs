/*
 * Tracks one hardware device while a background thread finds out whether it speaks a GPS protocol.
 * DetectProtocol starts a thread running DetectThreadProc and waits only until that thread signals
 * that it has begun. The thread tries each interpreter in Devices.Interpreters until one
 * recognizes the device, then records that interpreter's type and parsing-stream type and
 * registers the device. DetectionWaitHandle, pIsDetectionInProgress and pIsGpsDevice are shared
 * between the caller's thread and the detection thread, and CancelProtocolDetection and
 * WaitForProtocolDetection act on that flag. GetInterpreter and GetParsingStream need a finished
 * detection.
 */
using System;
using System.IO;
using System.Threading;

using TorveLin.Gps;
using TorveLin.Gps.Nmea;
using TorveLin.IO.Serial;

namespace TorveLin.IO
{
    public abstract class Device : IFormattable, IDisposable
    {
        /// <summary>
        /// Milliseconds that CancelProtocolDetection waits for the detection thread to end before
        /// aborting it.
        /// </summary>
        private const int MaximumGracefulShutdownTime = 2000;

        private bool pIsPreviouslyDetected;
        private bool pIsLastUsedGpsDevice;
        private string pProtocol;
        private bool pIsGpsDevice;
        private bool pIsDetectionInProgress;
        /// <summary>
        /// Set by the detection thread once it starts and again when it ends; DetectProtocol blocks
        /// on it.
        /// </summary>
        private ManualResetEvent DetectionWaitHandle = new ManualResetEvent(false);
        private Thread DetectionThread;
        private Type pInterpreterType;
        private Type pParsingStreamType;

        public abstract Stream GetHardwareStream();

        #region Synchronized GetNmeaStream() logic
        /// <summary>
        /// DetectThreadProc fills this with the recognized device stream when
        /// Devices.IsDeviceNeededImmediately and clears it otherwise; Dispose closes it.
        /// </summary>
        private Stream _ImmediateNeedStream;
        public void SetImmediateNeedStream(Stream input)
        {
            _ImmediateNeedStream = input;
        }

        public Stream ImmediateNeedStream
        {
            get {return _ImmediateNeedStream;}
        }

        private bool pIsImmediateNeedStreamAvailable = false;
        public bool IsImmediateNeedStreamAvailable
        {
            get { return pIsImmediateNeedStreamAvailable; }
            set { pIsImmediateNeedStreamAvailable = value; }
        }
        #endregion

        protected Device()
        { }

        /// <summary>
        /// Runs Dispose when the object is finalized without having been disposed; Dispose calls
        /// GC.SuppressFinalize, so an explicit Dispose keeps this from running.
        /// </summary>
        ~Device()
        { Dispose(); }

        public void Dispose()
        {
            GC.SuppressFinalize(this);

            // Failures closing the stream are ignored so that the wait handle is still closed.
            try
            {
                if (ImmediateNeedStream != null)
                    ImmediateNeedStream.Close();
            }
            catch
            { }

            // A handle that already reads as the invalid value -1 is not closed again.
            if (DetectionWaitHandle.Handle != new IntPtr(-1))
            {
                try
                { DetectionWaitHandle.Close(); }
                catch
                { }
            }
        }

        void IDisposable.Dispose()
        {
            Dispose();
        }

        public virtual string Protocol
        { get { return pProtocol; } }

        internal void SetProtocol(string protocol)
        { pProtocol = protocol; }

        internal void SetIsGpsDevice(bool isGpsDevice)
        { pIsGpsDevice = isGpsDevice; }

        public bool IsPreviouslyDetected
        { get { return pIsPreviouslyDetected; } }

        internal void SetIsPreviouslyDetected(bool isPreviouslyDetected)
        { pIsPreviouslyDetected = isPreviouslyDetected; }

        public bool IsLastUsedGpsDevice
        { get { return pIsLastUsedGpsDevice; } }

        internal void SetIsLastUsedGpsDevice(bool isLastUsedGpsDevice)
        { pIsLastUsedGpsDevice = isLastUsedGpsDevice; }

        /// <summary>
        /// Creates a new instance of the parsing-stream type that OnProtocolDetected recorded;
        /// before a protocol is detected that type is null and Activator.CreateInstance throws.
        /// </summary>
        public Stream GetParsingStream()
        { return (Stream)Activator.CreateInstance(pParsingStreamType); }

        public Interpreter GetInterpreter()
        {
            // Each call builds a new interpreter of the detected type on whatever stream
            // GetHardwareStream returns at that moment.
            Interpreter interpreter = (Interpreter)Activator.CreateInstance(pInterpreterType);
            interpreter.BaseStream = this.GetHardwareStream();
            return interpreter;
        }

        public void DetectProtocol()
        {
            try
            {
                // Returns at once if detection is already running or the device is known to be a
                // GPS device, so a second call starts no second thread.
                if (pIsDetectionInProgress || pIsGpsDevice)
                    return;

                pIsDetectionInProgress = true;
                DetectionWaitHandle.Reset();

                switch (Platform.HostPlatformID)
                {
                    case HostPlatformID.Desktop:
                    case HostPlatformID.PocketPC:
                        DetectionThread = new Thread(new ThreadStart(this.DetectThreadProc));
                        break;
                    case HostPlatformID.SmartphoneApplication:
                        DetectionThread = new Thread(new ThreadStart(this.DetectThreadProc));
                        break;
                    case HostPlatformID.WindowsCE:
                    case HostPlatformID.SmartphoneOs:
                        DetectionThread = new Thread(new ThreadStart(this.DetectThreadProc));

                        // On these platforms a device detected before gets its detection thread
                        // above normal priority, and any other device gets it below normal.
                        if (this.IsPreviouslyDetected == true)
                            DetectionThread.Priority = ThreadPriority.AboveNormal;
                        else
                            DetectionThread.Priority = ThreadPriority.BelowNormal;
                        break;
                }

                DetectionThread.Name = "GPS.NET GPS Protocol Detector on " + this.ToString() + " (http://www.gpsnet.example)";
                DetectionThread.IsBackground = true;
                DetectionThread.Start();

                // Waits only for the first Set in DetectThreadProc, so DetectProtocol returns once
                // detection has begun, not when it ends; the Reset then rearms the handle.
                DetectionWaitHandle.WaitOne();
                DetectionWaitHandle.Reset();
            }
            catch
            {
                // Clears the flag so that a failed start does not make later calls take the early
                // return above.
                pIsDetectionInProgress = false;
                throw;
            }
        }

        private void DetectThreadProc()
        {
            try
            {
                try
                {
                    // Releases DetectProtocol; if the device was disposed in the meantime, the
                    // closed handle makes Set throw ObjectDisposedException and detection stops
                    // here.
                    DetectionWaitHandle.Set();
                }
                catch (ObjectDisposedException)
                {
                    /* This is actually quite common since we expect the user to dispose of the Device just after Devices.Register() */
                    pIsDetectionInProgress = false;
                    return;
                }

                foreach (Type interpreterType in Devices.Interpreters)
                {
                    Interpreter interpreter = null;

                    try
                    {
                        interpreter = (Interpreter)Activator.CreateInstance(interpreterType);

                        // CancelProtocolDetection clears this flag, so a cancellation takes effect
                        // before the next interpreter is tried.
                        if (!pIsDetectionInProgress)
                            return;

                        Devices.OnDeviceDetectionAttempted(this);

                        // This call may block for a long time; the NMEA interpreter, for example,
                        // reads until a valid sentence arrives or its read timeout passes.
                        DeviceRecognitionResult recognitionResult = interpreter.IsDeviceRecognizable(this);

                        if (recognitionResult.IsGpsDevice)
                        {

                            // On these platforms the thread gets the highest priority once a
                            // device is recognized and the lowest priority while interpreters keep
                            // failing.
                            switch (Platform.HostPlatformID)
                            {
                                case HostPlatformID.WindowsCE:
                                case HostPlatformID.SmartphoneOs:
                                    Thread.CurrentThread.Priority = ThreadPriority.Highest;
                                    break;
                            }

                            pIsGpsDevice = true;
                            pProtocol = interpreter.Protocol;

                            // DetectProtocol() for immediate need devices (e.g. SharedGpsDevice) cannot dispose of the
                            // stream after recognition since this stream has to be opened and closed otherwise
                            // undesired side-effects will occur.

                            // Thus we shall save the stream and mark that it is available to the first operation requesting
                            // a GPS stream.

                            if (Devices.IsDeviceNeededImmediately)
                            {
                                this._ImmediateNeedStream = recognitionResult.DeviceStream;
                                this.IsImmediateNeedStreamAvailable = true;

                                // Disposes the interpreter without closing the device stream that
                                // was kept above.
                                interpreter.DisposeWithoutClosingStream();
                            }
                            else
                            {
                                // Without an immediate need, the recognition stream is closed and
                                // both fields are cleared, so no stale stream is handed out.
                                recognitionResult.DeviceStream.Close();
                                this._ImmediateNeedStream = null;
                                this.IsImmediateNeedStreamAvailable = false;

                                interpreter.Dispose();
                            }

                            // OnProtocolDetected records the interpreter and parsing-stream types
                            // before the device is registered, so GetInterpreter and
                            // GetParsingStream already work for whatever handles the registration.
                            this.OnProtocolDetected(interpreter);
                            Devices.RegisterGpsDevice(this);

                            return;
                        }
                        else
                        {
                            switch (Platform.HostPlatformID)
                            {
                                case HostPlatformID.WindowsCE:
                                case HostPlatformID.SmartphoneOs:
                                    Thread.CurrentThread.Priority = ThreadPriority.Lowest;
                                    break;
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    { break; }
                    catch
                    { throw; }
                }
            }
            catch (ThreadAbortException)
            {
                /* do nothing */
            }
            catch (Exception ex)
            {
                // Any other exception from an interpreter ends the whole loop, so the remaining
                // interpreters are not tried; the exception is reported through Devices instead of
                // being thrown on this thread.
                Devices.OnDeviceDetectionExceptionOccurred(this, ex);
            }
            finally
            {
                // Runs on every exit: it clears the flag that WaitForProtocolDetection polls and
                // releases any caller still waiting in DetectProtocol.
                pIsDetectionInProgress = false;

                if (DetectionWaitHandle.Handle != new IntPtr(-1))
                {
                    try
                    {
                        DetectionWaitHandle.Set();
                    }
                    catch (ObjectDisposedException)
                    { /* Do not allow this exception to shut down the app */ }
                }
            }
        }

        public bool IsDetectionInProgress
        { get { return pIsDetectionInProgress; } }

        public bool IsGpsDevice
        { get { return pIsGpsDevice; } }

        public void CancelProtocolDetection()
        {
            if (!pIsDetectionInProgress)
                return;

            // Clearing the flag first lets the detection thread stop at its next check; the Join
            // then gives it up to two seconds before Abort is called.
            pIsDetectionInProgress = false;

            try
            {
                if (DetectionThread != null && !DetectionThread.Join(MaximumGracefulShutdownTime))
                    DetectionThread.Abort();

                pIsDetectionInProgress = false;

                // Releases any caller still blocked in DetectProtocol.
                if (DetectionWaitHandle.Handle != new IntPtr(-1))
                {
                    try
                    {
                        DetectionWaitHandle.Set();
                    }
                    catch (ObjectDisposedException)
                    { /* Do not allow this exception to shut down the app */ }
                }
            }
            catch
            { }
        }

        public void WaitForProtocolDetection()
        {
            // Polls every 100 ms until detection ends or is cancelled; returns at once if no
            // detection is running.
            while (pIsDetectionInProgress)
            {
                Thread.Sleep(100);
                Thread.Sleep(0); // Give ample and immediate time to all threads
            }
        }

        /// <summary>
        /// This text also appears in the detection thread's name; derived devices can override it
        /// with their own.
        /// </summary>
        public override string ToString()
        { return "Generic Device"; }

        /// <summary>
        /// Derived devices that override this need to call it, since GetInterpreter and
        /// GetParsingStream rely on the types it stores.
        /// </summary>
        protected virtual void OnProtocolDetected(Interpreter interpreter)
        {
            pIsGpsDevice = true;
            pInterpreterType = interpreter.GetType();
            pParsingStreamType = interpreter.ParsingType;
        }

        protected Type ParsingStreamType
        { get { return pParsingStreamType; } }

        protected Type InterpreterType
        { get { return pInterpreterType; } }

        /// <summary>
        /// This implementation ignores the format and the provider and returns ToString().
        /// </summary>
        public virtual string ToString(string format, IFormatProvider formatProvider)
        { return this.ToString(); }

        string IFormattable.ToString(string format, IFormatProvider formatProvider)
        { return ToString(format, formatProvider); }
    }
}
