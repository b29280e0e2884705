/*
 * Carries the device an event concerns; Devices raises detection and registration events with it.
 */
using System;

namespace TorveLin.IO
{
    public sealed class DeviceEventArgs : EventArgs
    {
        private Device oDevice;

        public DeviceEventArgs(Device device)
        {
            oDevice = device;
        }

        public Device Device
        {
            get { return oDevice; }
        }
    }
}
