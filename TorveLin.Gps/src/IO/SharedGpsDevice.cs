/*
 * Bridges the library to the Windows Mobile GPS Intermediate Driver through the local-machine
 * registry. A static probe, run only on the Smartphone platform, decides once whether the driver's
 * key exists and is writable. Property setters refuse to run when that probe fails. Refresh,
 * called from the constructor, either asks the driver to reload (GPSID.DLL driver) or builds a
 * SerialDevice describing the real source port from registry settings. Other properties read or
 * write the driver's enable flag, the control-panel visibility, the configured source port and the
 * shared multiplexer port. GetHardwareStream opens the shared port at a baud rate that depends on
 * the driver kind.
 */
#region Using Directives

using System;
using System.IO;
using System.Globalization;

using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using TorveLin.Gps;
using TorveLin.Gps.Nmea;
using TorveLin.IO.Serial;

#endregion

namespace TorveLin.IO
{
    public sealed class SharedGpsDevice : Device
    {
        #region Registry constants
        private const string IntermediateDriverKey = @"System\CurrentControlSet\GPS Intermediate Driver";
        /// <summary>
        /// The last path segment matches the CurrentDriver value written by the SourceDevice
        /// setter, so the driver picks up the port settings stored under this key.
        /// </summary>
        private const string ControlPanelKey = @"System\CurrentControlSet\GPS Intermediate Driver\Drivers\Control Panel Configured Device";
        private const string QualCommKey = @"System\CurrentControlSet\GPS Intermediate Driver\Drivers\GpsOneDevice";
        #endregion

        /// <summary>
        /// Set once by the static constructor and cleared by the SourceDevice setter when registry
        /// access fails. It gates Refresh and every setter that writes to the registry.
        /// </summary>
        private static bool pIsSupported;

        /// <summary>
        /// Filled in by OnProtocolDetected and used only to build DeviceName.
        /// </summary>
        private string pDeviceName;
        /// <summary>
        /// Describes the physical port feeding the driver. Refresh sets it from the registry and
        /// the SourceDevice setter can replace it. It stays null when nothing is configured.
        /// </summary>
        private SerialDevice pSourceDevice;

        #region Device Information/Testing Methods
        internal SharedGpsDevice()
        {
            Refresh();
        }

        /// <summary>
        /// On any platform other than SmartphoneOs this returns at once, so pIsSupported keeps its
        /// default of false. The probe first opens the key read-only to check that it exists, then
        /// writes and deletes a test value to prove write access.
        /// </summary>
        static SharedGpsDevice()
        {
            if (Platform.HostPlatformID != HostPlatformID.SmartphoneOs)
                return;

            RegistryKey key = null;

            try
            {
                key = Registry.LocalMachine.OpenSubKey(IntermediateDriverKey, false);

                if (key != null)
                {
                    key.Close();

                    // Check to see if we can actually write to the registry - if not, we departure
                    // very quickly.  This is to verify that the application will work on platforms
                    // that do not have privileges when calling a P/Invoke from the phone just to
                    // customize registry keys.

                    // It is actually easier/appropriate to do that in one call (vs. using P/Invokes)
                    // as long as it is possible to open the registry key with the overloaded read-only
                    // parameter.

                    key = Registry.LocalMachine.OpenSubKey(IntermediateDriverKey, true);

                    // Test to see we can set and delete a random value
                    key.SetValue("GPS.NET", "Testing write registry permissions.  It's safe to delete this value.", RegistryValueKind.String);
                    key.DeleteValue("GPS.NET");

                    // All test positive - we're in business
                    pIsSupported = true;
                }
                else
                {
                    // A missing driver key means the driver is not installed, so the write probe
                    // is skipped.
                    pIsSupported = false;
                    return;
                }
            }
            // Those are self-explaining exceptions for lack of privileges/key
            catch (UnauthorizedAccessException)
            {
                pIsSupported = false;
                return;
            }
            catch (System.IO.FileNotFoundException)
            {
                pIsSupported = false;
                return;
            }
            finally
            {
                if (key != null)
                    key.Close();
            }

            // Now that it is supported (in a broad sense), should we disable the support if the device is not
            // enabled?  This probably is worth as long as to close an application on startup if we cannot make
            // a simple registry read at a key which theoretically always exists on GIS devices.

            RegistryKey iDriver = null;

            // Runs only when the write probe succeeded. It repeats the read-only open, so support
            // ends up reflecting whether the key can still be read.
            try
            {
                iDriver = Registry.LocalMachine.OpenSubKey(IntermediateDriverKey, false);
                pIsSupported = (iDriver != null);
            }
            catch
            {
                pIsSupported = false;
            }
            finally
            {
                if (iDriver != null)
                    iDriver.Close();
            }
        }

        /// <summary>
        /// True unless the ActiveDevice key names GPSID.DLL as its DLL. The comparison ignores case
        /// through invariant upper-casing. A missing key, a missing DLL value (converted to an
        /// empty string) or any exception counts as proprietary.
        /// </summary>
        public bool IsProprietaryDriver
        {
            get
            {
                RegistryKey key = null;

                try
                {
                    key = Registry.LocalMachine.OpenSubKey(IntermediateDriverKey + @"\ActiveDevice", false);

                    if (key != null)
                    {
                        string driverName = Convert.ToString(key.GetValue("DLL")).ToUpper(CultureInfo.InvariantCulture);

                        return (driverName != "GPSID.DLL");
                    }

                    return true;
                }
                catch
                {
                    return true;
                }
                finally
                {
                    if (key != null)
                        key.Close();
                }
            }
        }

        /// <summary>
        /// Reads the Hide value under the GPS Settings control-panel key, with 0 as the default. A
        /// missing key or any error reads as visible.
        /// </summary>
        public bool IsControlPanelVisible
        {
            get
            {
                RegistryKey key = null;

                try
                {
                    key = Registry.LocalMachine.OpenSubKey(@"ControlPanel\GPS Settings");

                    if (key != null)
                        return !Convert.ToBoolean(key.GetValue("Hide", 0));

                    return true;
                }
                catch
                {
                    return true;
                }
                finally
                {
                    if (key != null)
                        key.Close();
                }
            }
            // Writes Hide as 0 for visible and 1 for hidden, but only if the key already exists.
            // Errors are swallowed, so a failed write leaves no trace.
            set
            {
                RegistryKey key = null;

                try
                {
                    key = Registry.LocalMachine.OpenSubKey(@"ControlPanel\GPS Settings", true);

                    if (key != null)
                        key.SetValue("Hide", value ? 0 : 1);
                }
                catch
                { }
                finally
                {
                    if (key != null)
                        key.Close();
                }
            }
        }

        /// <summary>
        /// Does nothing unless the probe succeeded and the OS reports WinCE. A GPSID.DLL driver is
        /// told to refresh, then the control-panel key is read. A proprietary driver with the
        /// QualComm key gets a fixed port and returns early. Without that key it falls through to
        /// the control-panel read.
        /// </summary>
        public void Refresh()
        {
            if (!pIsSupported || Environment.OSVersion.Platform != PlatformID.WinCE)
                return;

            if (!IsProprietaryDriver)
            {
                SafeFileHandle driver = null;

                try
                {
                    // GPD0: is opened only to send the refresh control code. Failures are ignored
                    // and the handle is closed in finally.
                    driver = Serial.NativeMethods.CreateFile("GPD0:", SerialMode.GenericRead,
                        SerialShareMode.Read | SerialShareMode.Write, IntPtr.Zero,
                        SerialCreationDisposition.OpenExisting, SerialFileAttributes.Normal, IntPtr.Zero);

                    if (!driver.IsInvalid)
                        NativeMethods.DeviceIoControl(driver, NativeMethods.IOCTL_SERVICE_REFRESH);
                }
                catch
                { }
                finally
                {
                    if (driver != null)
                        driver.Close();
                }
            }
            else
            {
                // Cleared before the QualComm check, so it applies to every proprietary driver,
                // including those that fall through to the control-panel read.
                Devices.IsSerialDeviceQueriedBeforeReading = false;

                // Hardcoding this is just as nasty as .NET Framework hardcoding the SerialStream filename,
                // but what to do...
                RegistryKey key = null;

                try
                {
                    key = Registry.LocalMachine.OpenSubKey(QualCommKey, false);

                    if (key != null)
                    {
                        // The port and rate are fixed here rather than read from the registry.
                        // Only the friendly name comes from the QualComm key.
                        pSourceDevice = new SerialDevice(CommunicationPort.Com4, BaudRate.Baud4800);
                        pSourceDevice.SetProtocol(NmeaInterpreter.ProtocolName);

                        // It is extremely important that the NmeaInterpreter get carry its
                        // time-out to about 15 seconds since it transfers at 4800 bps.

                        // However things are a little bit fuzzy: It seems those serial
                        // streams are buffered, and do not return until the full buffer
                        // has been filled.  Anyway, 15 seconds is a good time-out.

                        string friendlyName = key.GetValue("FriendlyName") as string;

                        if (friendlyName != null)
                            pSourceDevice.SetDeviceName(friendlyName);

                        // Set globally on NmeaStream, so it affects every NMEA stream created
                        // afterwards, not just this device.
                        NmeaStream.DefaultReadTimeout = TimeSpan.FromSeconds(15);
                        return;
                    }
                }
                catch
                {
                    // No return here, so after an error the control-panel settings below may still
                    // set pSourceDevice.
                    pSourceDevice = null;
                }
                finally
                {
                    if (key != null)
                        key.Close();
                }
            }

            RegistryKey controlPanel = null;

            try
            {
                controlPanel = Registry.LocalMachine.OpenSubKey(ControlPanelKey, false);

                // A missing key leaves pSourceDevice unchanged, including one set by an earlier
                // Refresh or the SourceDevice setter.
                if (controlPanel == null)
                    return;

                string portName = Convert.ToString(controlPanel.GetValue("CommPort"));
                // Convert.ToInt32 turns a missing Baud value into 0. That only matters if a port
                // name is present.
                int baudRate = Convert.ToInt32(controlPanel.GetValue("Baud"));

                /* Some OEMs report Baud 33600 where it should be 38400 */
                if (baudRate == 33600)
                    baudRate = 38400;

                // An empty CommPort, including a missing value converted to an empty string,
                // clears the source device. For example, CommPort "COM2:" with Baud 33600 yields a
                // SerialDevice on COM2: at 38400.
                if (portName.Length > 0)
                {
                    pSourceDevice = new SerialDevice(portName, (BaudRate)baudRate);
                    pSourceDevice.SetProtocol(NmeaInterpreter.ProtocolName);
                }
                else
                    pSourceDevice = null;
            }
            catch
            {
                pSourceDevice = null;
            }
            finally
            {
                if (controlPanel != null)
                    controlPanel.Close();
            }
        }

        #endregion

        #region Device Attributes

        /// <summary>
        /// Combines the detected name and the source device in four ways. Neither gives "Not yet
        /// configured", either alone is shown alone, and both give "name on device".
        /// </summary>
        public string DeviceName
        {
            get
            {
                if (pDeviceName == null)
                {
                    if (pSourceDevice == null)
                        return "Shared GPS Device (Not yet configured)";
                    else
                        return "Shared GPS Device (" + pSourceDevice.ToString() + ")";
                }
                else if (pSourceDevice == null)
                    return "Shared GPS Device (" + pDeviceName + ")";
                else
                {
                    return "Shared GPS Device (" + pDeviceName + " on " + pSourceDevice.ToString() + ")";
                }
            }
        }

        public override string ToString()
        { return this.DeviceName; }

        /// <summary>
        /// A pending immediate-need stream is handed out once. The flag is cleared before
        /// returning, so the next call opens a new SerialStream. Proprietary drivers with a known
        /// source use that source's baud rate, and every other case uses 115200 on the shared port.
        /// </summary>
        public override Stream GetHardwareStream()
        {
            if (this.IsImmediateNeedStreamAvailable)
            {
                IsImmediateNeedStreamAvailable = false;
                return this.ImmediateNeedStream;
            }

            if (this.IsProprietaryDriver && this.pSourceDevice != null)
                return new SerialStream(this.SharedPortName, this.pSourceDevice.BaudRate);
            else
                return new SerialStream(this.SharedPortName, BaudRate.Baud115200);
        }

        /// <summary>
        /// The source device's protocol takes precedence and the base setting is used only when no
        /// source is configured.
        /// </summary>
        public override string Protocol
        { get { return pSourceDevice == null ? base.Protocol : pSourceDevice.Protocol; } }

        /// <summary>
        /// Stores the name reported by the interpreter, which DeviceName then shows.
        /// </summary>
        protected override void OnProtocolDetected(Interpreter interpreter)
        { pDeviceName = interpreter.DeviceName; }

        #endregion

        #region Device Global Settings

        /// <summary>
        /// A missing key or a read error gives false. A present key without an IsEnabled value
        /// gives true.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                RegistryKey key = null;

                try
                {
                    key = Registry.LocalMachine.OpenSubKey(IntermediateDriverKey, false);

                    if (key == null)
                        return false;

                    object value = key.GetValue("IsEnabled");

                    if (value == null) // A missing value is treated as enabled.
                        return true;

                    return Convert.ToBoolean(value);
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (key != null)
                        key.Close();
                }
            }
            // Throws if the probe failed. Otherwise it creates the key if needed and writes 1 or 0
            // as a DWORD. Write errors are swallowed, so the getter is the only way to confirm the
            // change.
            set
            {
                if (!pIsSupported)
                    throw new InvalidOperationException("The GPS Intermediate Driver is currently not supported by this device.");

                RegistryKey regKey = null;

                try
                {
                    regKey = Registry.LocalMachine.OpenSubKey(IntermediateDriverKey, true);

                    if (regKey == null)
                        regKey = Registry.LocalMachine.CreateSubKey(IntermediateDriverKey);

                    if (value == true)
                        regKey.SetValue("IsEnabled", 1, RegistryValueKind.DWord);
                    else
                        regKey.SetValue("IsEnabled", 0, RegistryValueKind.DWord);
                }
                catch
                { }
                finally
                {
                    if (regKey != null)
                        regKey.Close();
                }
            }
        }

        public static bool IsSupported
        { get { return pIsSupported; } }

        /// <summary>
        /// Enable and Disable simply route through the IsEnabled setter, with its support check and
        /// silent error handling.
        /// </summary>
        public void Enable()
        { this.IsEnabled = true; }

        public void Disable()
        { this.IsEnabled = false; }

        #endregion

        #region Non-Proprietary Configuration
        // Standard/NMEA Stuff

        public SerialDevice SourceDevice
        {
            get { return this.pSourceDevice; }
            // The field is replaced before any registry write, so the in-memory source changes
            // even if the writes below fail. For GPSID.DLL drivers the port, baud and COMM
            // interface type are stored, then CurrentDriver is pointed at the control-panel entry
            // so the driver uses them.
            set
            {
                if (!pIsSupported)
                    throw new InvalidOperationException("The GPS Intermediate Driver is currently not supported by this device.");

                this.pSourceDevice = value;

                RegistryKey regKey = null;
                try
                {
                    // [No change required for proprietary drivers - if a Serial Port device is bound to the device, the
                    // Intermediate Driver will power it up and share its NMEA stream; if the device is a QualComm/Siretta etc,
                    // it will be handled separately.]
                    if (!this.IsProprietaryDriver)
                    {
                        // Setup source port/device
                        regKey = Registry.LocalMachine.OpenSubKey(ControlPanelKey, true);

                        // Creating the key covers a first-time configuration where the
                        // control-panel entry does not exist yet.
                        if (regKey == null)
                            regKey = Registry.LocalMachine.CreateSubKey(ControlPanelKey);

                        regKey.SetValue("CommPort", value.PortName, RegistryValueKind.String);
                        regKey.SetValue("Baud", (int)value.BaudRate, RegistryValueKind.DWord);
                        regKey.SetValue("InterfaceType", "COMM", RegistryValueKind.String);

                        regKey.Close();

                        // Set device driver
                        regKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Drivers", true);

                        if (regKey != null)
                            regKey.SetValue("CurrentDriver", "Control Panel Configured Device", RegistryValueKind.String);

                        regKey.Close();
                    }
                }
                catch (System.IO.FileNotFoundException)
                {
                    // This probably means the GPS Intermediate Driver is currently not installed on the system
                    pIsSupported = false;
                }
                catch (UnauthorizedAccessException)
                {
                    // Not enough privilege to access the GPS Intermediate Driver registry
                    // This probably means that support for the driver will have to be eliminated.
                    pIsSupported = false;
                }
                catch
                {
                    throw;
                }
                finally
                {
                    if (regKey != null)
                        regKey.Close();
                }
            }
        }
        #endregion

        #region Proprietary Configuration

        /// <summary>
        /// Returns the multiplexer's DriverInterface value, the port applications open to share the
        /// GPS. It is null when the key or the value is missing, and registry exceptions reach the
        /// caller.
        /// </summary>
        public string SharedPortName
        {
            get
            {
                RegistryKey regKey = null;
                try
                {
                    regKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Multiplexer", false);

                    if (regKey != null)
                    {
                        object value = regKey.GetValue("DriverInterface");

                        if (value == null)
                            return null;

                        return Convert.ToString(value);
                    }

                    return null;
                }
                catch
                { throw; }
                finally
                {
                    if (regKey != null)
                        regKey.Close();
                }
            }
            // Throws if unsupported and is ignored for proprietary drivers. The stored name is
            // upper-cased and trimmed, and it is also split into a three-character prefix and a
            // numeric index. For example, " com4: " becomes "COM4:", with prefix "COM" and index
            // 4.
            set
            {
                if (!pIsSupported)
                    throw new InvalidOperationException("The GPS Intermediate Driver is currently not supported by this device.");

                if (this.IsProprietaryDriver)
                    return;

                // Make sure the name is unambiguously formatted e.g. 'COM4:'
                value = value.ToUpper(CultureInfo.InvariantCulture).Trim();

                RegistryKey regKey = null;

                try
                {
                    // Fill the value
                    regKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Multiplexer", true);

                    if (regKey == null)
                        regKey = Registry.LocalMachine.CreateSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Multiplexer");

                    regKey.SetValue("DriverInterface", value);
                    regKey.Close();

                    // Additionally, need to break down name into index
                    string portPrefix = value.Substring(0, 3);
                    // Replace removes every occurrence of the prefix and every colon, and the rest
                    // must parse as an integer. A value shorter than three characters or with a
                    // non-numeric remainder throws, and the exception is rethrown after
                    // DriverInterface has already been written.
                    string portIndex = value.Replace(portPrefix, "").Replace(":", "").Trim();

                    regKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Multiplexer\ActiveDevice", true);

                    if (regKey == null)
                        regKey = Registry.LocalMachine.CreateSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Multiplexer\ActiveDevice");

                    // Index and Prefix describe the same port as DriverInterface, so all three
                    // must be written together to stay consistent.
                    regKey.SetValue("Index", Convert.ToInt32(portIndex));
                    regKey.SetValue("Prefix", portPrefix);
                }
                catch
                { throw; }
                finally
                {
                    if (regKey != null)
                        regKey.Close();
                }
            }
        }

        #endregion
    }
}
