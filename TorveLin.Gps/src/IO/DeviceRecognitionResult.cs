using System;
using System.IO;

namespace TorveLin.IO
{
    /// <summary>
    /// What an interpreter found on a device: whether it is a GPS device, and the stream it read,
    /// still open, when it is.
    /// </summary>
    public sealed class DeviceRecognitionResult
    {
        private bool pIsGpsDevice;
        private Stream pDeviceStream;

        public DeviceRecognitionResult(bool isGpsDevice, Stream deviceStream)
        {
            pIsGpsDevice = isGpsDevice;
            pDeviceStream = deviceStream;
        }

        public bool IsGpsDevice
        {
            get { return pIsGpsDevice; }
        }

        public Stream DeviceStream
        {
            get { return pDeviceStream; }
        }
    }
}
