using System;
using System.Collections.Generic;
using TorveLin.Gps.Nmea;

namespace TorveLin.IO
{
    /// <summary>
    /// The settings and events shared by every device: which interpreters detection tries, and
    /// what detection finds.
    /// </summary>
    public static class Devices
    {
        private static Position pCurrentPosition = Position.Empty;
        private static List<Type> pInterpreters = new List<Type>(new Type[] { typeof(NmeaInterpreter) });
        private static bool pIsDeviceNeededImmediately;
        private static bool pIsSerialDeviceQueriedBeforeReading = true;
        private static SharedGpsDevice pSharedGpsDevice;

        /// <summary>Occurs when an interpreter starts to examine a device.</summary>
        public static event DeviceEventHandler DeviceDetectionAttempted;
        /// <summary>Occurs when detection on a device fails with an exception; the device is the sender.</summary>
        public static event ExceptionEventHandler DeviceDetectionExceptionOccurred;
        /// <summary>Occurs when a device has been recognized as a GPS device.</summary>
        public static event DeviceEventHandler GpsDeviceRegistered;

        /// <summary>The last known position, where emulators start.</summary>
        public static Position CurrentPosition
        {
            get { return pCurrentPosition; }
            set { pCurrentPosition = value; }
        }

        /// <summary>The Interpreter types that detection tries, in order.</summary>
        public static List<Type> Interpreters
        {
            get { return pInterpreters; }
        }

        /// <summary>
        /// Whether a device keeps the stream detection opened, for the first reader to take.
        /// </summary>
        public static bool IsDeviceNeededImmediately
        {
            get { return pIsDeviceNeededImmediately; }
            set { pIsDeviceNeededImmediately = value; }
        }

        public static bool IsSerialDeviceQueriedBeforeReading
        {
            get { return pIsSerialDeviceQueriedBeforeReading; }
            set { pIsSerialDeviceQueriedBeforeReading = value; }
        }

        /// <summary>
        /// The device of the GPS Intermediate Driver, or null where it is not supported.
        /// </summary>
        public static SharedGpsDevice SharedGpsDevice
        {
            get
            {
                if (!SharedGpsDevice.IsSupported)
                    return null;
                if (pSharedGpsDevice == null)
                    pSharedGpsDevice = new SharedGpsDevice();
                return pSharedGpsDevice;
            }
        }

        internal static void OnDeviceDetectionAttempted(Device device)
        {
            DynamicEvent.Invoke(DeviceDetectionAttempted, null, new DeviceEventArgs(device));
        }

        internal static void OnDeviceDetectionExceptionOccurred(Device device, Exception exception)
        {
            DynamicEvent.Invoke(DeviceDetectionExceptionOccurred, device, new ExceptionEventArgs(exception));
        }

        /// <summary>
        /// Marks the device as detected before and raises
        /// GpsDeviceRegistered.
        /// </summary>
        internal static void RegisterGpsDevice(Device device)
        {
            device.SetIsPreviouslyDetected(true);
            DynamicEvent.Invoke(GpsDeviceRegistered, null, new DeviceEventArgs(device));
        }
    }
}
