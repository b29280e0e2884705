/*
 * Field order and the ushort type of each field must match the native structure, because
 * sequential layout marshals fields in declaration order.
 */
using System.Runtime.InteropServices;

namespace TorveLin.IO
{
    /// <summary>
    /// The Win32 SYSTEMTIME structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }
}
