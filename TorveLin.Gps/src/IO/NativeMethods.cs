/*
 * Wraps the native SetLocalTime and DeviceIoControl calls, choosing at run time between
 * coredll.dll on Windows CE and kernel32.dll on other platforms by checking
 * Environment.OSVersion.Platform. It also packs the service refresh IOCTL code from its device
 * type, access, function and method fields. Each wrapper returns the native int result unchanged,
 * without translating errors.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace TorveLin.IO
{
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "SetLocalTime")]
        static extern int SetLocalTimeDesktop(ref SYSTEMTIME lpSystemTime);

        [DllImport("coredll.dll", SetLastError = true, EntryPoint = "SetLocalTime")]
        static extern int SetLocalTimeCompact(ref SYSTEMTIME lpSystemTime);

        [DllImport("coredll.dll", SetLastError = true, EntryPoint = "DeviceIoControl")]
        internal static extern int DeviceIoControlCompact(IntPtr hDevice, uint dwIoControlCode, byte[] lpInBuffer, int nInBufferSize, byte[] lpOutBuffer, int nOutBufferSize, ref int lpBytesReturned, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "DeviceIoControl", CharSet = CharSet.Auto)]
        static extern int DeviceIoControlDesktop(IntPtr hDevice, uint dwIoControlCode, byte[] lpInBuffer, int nInBufferSize, byte[] lpOutBuffer, int nOutBufferSize, ref int lpBytesReturned, IntPtr lpOverlapped);

        public static int SetLocalTime(ref SYSTEMTIME lpSystemTime)
        {
            // Windows CE has no kernel32.dll, so its entry point must come from coredll.dll.
            if ((Environment.OSVersion.Platform == PlatformID.WinCE))
            {
                return NativeMethods.SetLocalTimeCompact(ref lpSystemTime);
            }
            else
            {
                return NativeMethods.SetLocalTimeDesktop(ref lpSystemTime);
            }
        }

        internal enum DeviceIoDeviceType : int
        {
            //FILE_DEVICE_SERVICE
            FileDeviceService = 260
        }

        internal enum DeviceIoMethod : int
        {
            //METHOD_BUFFERED
            Buffered = 0,
            //METHOD_IN_DIRECT
            In = 1,
            //METHOD_OUT_DIRECT
            Out = 2,
            //METHOD_NEITHER
            Neither = 3
        }

        internal enum DeviceIoAccess : int
        {
            //FILE_ANY_ACCESS
            AnyAccess = 0,

            //FILE_READ_ACCESS
            Read = 1,

            //FILE_WRITE_ACCESS
            Write = 2
        }

        public static uint IOCTL_SERVICE_REFRESH
        {
            get
            {
                // Function 3 with buffered method and any access: 260 << 16 = 17039360, plus 3 <<
                // 2 = 12, gives 17039372 (0x0104000C).
                return ((uint)(ControlCode(NativeMethods.DeviceIoDeviceType.FileDeviceService,
                            3, NativeMethods.DeviceIoMethod.Buffered, NativeMethods.DeviceIoAccess.AnyAccess)));
            }
        }

        static int ControlCode(DeviceIoDeviceType deviceType, int function, DeviceIoMethod method, DeviceIoAccess access)
        {
            // Bit layout: device type from bit 16 up, access in bits 14–15, function in bits 2–13,
            // method in bits 0–1.
            return ((int)deviceType << 16)
                        | ((int)access << 14)
                        | (function << 2)
                        | (int)method;
        }

        public static int DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode)
        {
            // Empty arrays stand in for absent buffers, so the overload below can read
            // input.Length and output.Length as zero.
            return NativeMethods.DeviceIoControl(hDevice, dwIoControlCode, new byte[] {
                    }
                    , new byte[] {
                    });
        }

        public static int DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, byte[] input, byte[] output)
        {
            // The native signature needs this by reference, but the count is discarded; only the
            // call's return value reaches the caller.
            int bytesReturned = 0;

            if ((Environment.OSVersion.Platform == PlatformID.WinCE))
            {
                // A zero overlapped pointer makes the call synchronous, and the handle must stay
                // open until it returns.
                return (DeviceIoControlCompact(hDevice.DangerousGetHandle(),
                                dwIoControlCode, input, input.Length, output, output.Length, ref bytesReturned, IntPtr.Zero));
            }
            else
            {
                return (DeviceIoControlDesktop(hDevice.DangerousGetHandle(), dwIoControlCode, input, input.Length, output, output.Length, ref bytesReturned, IntPtr.Zero));
            }
        }
    }
}
