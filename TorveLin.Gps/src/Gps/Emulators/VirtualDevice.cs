using System;
using System.IO;

namespace TorveLin.Gps.Emulators
{
    /// <summary>
    /// Represents a device whose data is supplied by an emulator.  This class cannot be inherited.
    /// </summary>
    public sealed class VirtualDevice : TorveLin.IO.Device
    {
        Emulator pEmulator;

        /// <summary>
        /// Creates a new virtual device for the specified emulator.
        /// </summary>
        /// <param name="emulator">Specifies the emulator which supplies the data of this device.</param>
        /// <exception cref="ArgumentNullException">emulator is null.</exception>
        public VirtualDevice(Emulator emulator)
        {
            if ((emulator == null))
            {
                throw new ArgumentNullException("emulator", "A virtual device can only be created when specifying a non-null emulator.");
            }
            this.pEmulator = emulator;
            // The device takes the emulator's protocol at construction.
            this.SetProtocol(emulator.Protocol);
        }

        /// <summary>
        /// Returns a copy of the emulator's stream from which data can be read.
        /// </summary>
        public override Stream GetHardwareStream()
        {
            // Each call returns a new Clone of the emulator rather than the emulator itself.
            return this.pEmulator.Clone();
        }

        /// <summary>
        /// Returns the text representation of the underlying emulator.
        /// </summary>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            // Formatting is delegated entirely to the emulator.
            return this.pEmulator.ToString(format, formatProvider);
        }

        /// <summary>
        /// Gets the name of the underlying emulator.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return this.pEmulator.Name;
            }
        }

        /// <summary>
        /// Gets the emulator which supplies the data of this device.
        /// </summary>
        public Emulator Emulator
        {
            get
            {
                return this.pEmulator;
            }
        }
    }
}
