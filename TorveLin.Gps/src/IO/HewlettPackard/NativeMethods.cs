/*
 * Declares native entry points in iPAQUTIL.dll. They read the model ID, main battery level,
 * battery suspend timeout and Bluetooth radio status, and they set the suspend timeout and the
 * radio. Values are exchanged through ref ints.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace TorveLin.IO.HewlettPackard
{
    internal static class NativeMethods
    {
        /// <summary>
        /// The caller's StringBuilder must have enough capacity for the model ID. SetLastError lets
        /// the native error code be read through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport( "iPAQUTIL.dll", SetLastError = true )] 
        public static extern int iPAQGetModelID( StringBuilder pPtrModelID );
        
        [DllImport( "iPAQUTIL.dll", SetLastError = true )]
        public static extern int iPAQGetMainBatteryLevel( ref int lpdwLevel );
        
        [DllImport( "iPAQUTIL.dll", SetLastError = true )]
        public static extern int iPAQGetOnBatteryDeviceSuspendTimeOut( ref int lpdwLevel );
        
        [DllImport( "iPAQUTIL.dll", SetLastError = true )]
        public static extern int iPAQSetOnBatteryDeviceSuspendTimeOut( ref int lpdwLevel );
        
        [DllImport( "iPAQUTIL.dll", SetLastError = true )]
        public static extern int iPAQSetBlueToothRadio( ref int lpdwLevel );
        
        [DllImport( "iPAQUTIL.dll", SetLastError = true )]
        public static extern int iPAQGetBlueToothRadioStatus( ref int lpdwLevel );
    }
}
