/*
 * Gives LicenseManager module-handle and module-file-name calls that reach coredll.dll when the
 * runtime reports WinCE and kernel32.dll otherwise. Each public method checks the platform on
 * every call and forwards to one of two private imports that share an entry point. The imports
 * bind on their first call, so the library missing on the other platform is never loaded.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorveLin.Licensing
{
    /// <summary>
    /// Holds the imports LicenseManager needs, from coredll.dll on Windows CE and from
    /// kernel32.dll elsewhere, chosen at run time.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// These imports use distinct private names for the same entry point so that both can be
        /// declared side by side.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "GetModuleHandle", CharSet = CharSet.Auto)]
        private static extern IntPtr GetModuleHandleCompact(IntPtr lpModuleName);

        [DllImport("coredll.dll", EntryPoint = "GetModuleFileName", CharSet = CharSet.Auto)]
        private static extern int GetModuleFileNameCompact(IntPtr hModule, StringBuilder lpFilename, int nSize);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleHandle", CharSet = CharSet.Auto)]
        private static extern IntPtr GetModuleHandleDesktop(IntPtr lpModuleName);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", CharSet = CharSet.Auto)]
        private static extern int GetModuleFileNameDesktop(IntPtr hModule, StringBuilder lpFilename, int nSize);

        private static bool IsCompact
        {
            // This is read again on every call; no result is cached.
            get { return Environment.OSVersion.Platform == PlatformID.WinCE; }
        }

        public static IntPtr GetModuleHandle(IntPtr lpModuleName)
        {
            if (IsCompact)
                return GetModuleHandleCompact(lpModuleName);
            return GetModuleHandleDesktop(lpModuleName);
        }

        /// <summary>
        /// nSize is the capacity of lpFilename in characters, and the return value is the number of
        /// characters copied.
        /// </summary>
        public static int GetModuleFileName(IntPtr hModule, StringBuilder lpFilename, int nSize)
        {
            if (IsCompact)
                return GetModuleFileNameCompact(hModule, lpFilename, nSize);
            return GetModuleFileNameDesktop(hModule, lpFilename, nSize);
        }
    }
}
