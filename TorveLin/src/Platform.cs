using System;

namespace TorveLin
{
    /// <summary>
    /// Tells which platform the library runs on.
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// WindowsCE on the Windows CE family, Desktop everywhere else.
        /// </summary>
        public static HostPlatformID HostPlatformID
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                    return HostPlatformID.WindowsCE;
                return HostPlatformID.Desktop;
            }
        }
    }
}
