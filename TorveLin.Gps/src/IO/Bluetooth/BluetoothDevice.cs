using System;
using System.IO;

namespace TorveLin.IO.Bluetooth
{
    /// <summary>
    /// Represents a device connected through a Bluetooth service.  This class cannot be inherited.
    /// </summary>
    public sealed class BluetoothDevice : Device
    {
        BluetoothAddress pAddress;
        Guid pServiceGuid;
        string pName;

        /// <summary>
        /// Creates a new device at the specified address using the virtual serial port service.
        /// </summary>
        public BluetoothDevice(BluetoothAddress address)
            : this(address, VirtualSerialPortServiceGuid)
        {
        }

        /// <summary>
        /// Creates a new named device at the specified address using the virtual serial port service.
        /// </summary>
        public BluetoothDevice(BluetoothAddress address, string name)
            : this(address, VirtualSerialPortServiceGuid, name)
        {
        }

        /// <summary>
        /// Creates a new device at the specified address using the specified service.
        /// </summary>
        public BluetoothDevice(BluetoothAddress address, Guid serviceGuid)
            : this(address, serviceGuid, "Unknown Bluetooth® Device")
        {
        }

        /// <summary>
        /// Creates a new named device at the specified address using the specified service.
        /// </summary>
        public BluetoothDevice(BluetoothAddress address, Guid serviceGuid, string name)
        {
            // The shorter constructors supply the default service and the name "Unknown Bluetooth®
            // Device", so pName is null only when null is passed explicitly.
            this.pName = name;
            this.pAddress = address;
            this.pServiceGuid = serviceGuid;
        }

        /// <summary>
        /// Returns a stream connected to the device, or null if no connection could be made.
        /// </summary>
        public override Stream GetHardwareStream()
        {
            // A stream already opened for immediate use is handed out exactly once. Clearing the
            // flag makes the next call open a new connection.
            if (this.IsImmediateNeedStreamAvailable)
            {
                this.IsImmediateNeedStreamAvailable = false;
                return this.ImmediateNeedStream;
            }
            try
            {
                // A connection failure reported as IOException yields null, so callers must check
                // the result. Other exceptions propagate.
                return new BluetoothStream(this.pAddress, this.pServiceGuid);
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the name of this device, or its address if it has no name.
        /// </summary>
        public override string ToString()
        {
            // The address is shown only for a device constructed with a null name.
            if ((this.pName == null))
            {
                return "Bluetooth® Device at " + this.pAddress.ToString();
            }
            return this.pName;
        }

        /// <summary>
        /// Gets the name of this device.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return this.pName;
            }
        }

        /// <summary>
        /// Gets the address of this device.
        /// </summary>
        public BluetoothAddress Address
        {
            get
            {
                return this.pAddress;
            }
        }

        /// <summary>
        /// Gets the identifier of the service used to connect to this device.
        /// </summary>
        public Guid ServiceGuid
        {
            get
            {
                return this.pServiceGuid;
            }
        }

        /// <summary>
        /// This is the default service for the constructors that take no service identifier.
        /// </summary>
        internal static Guid VirtualSerialPortServiceGuid = new Guid("{00001101-0000-1000-8000-00805F9B34FB}");
    }
}
