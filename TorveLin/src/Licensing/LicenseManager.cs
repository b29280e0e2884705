/*
 * Decides once, in the static constructor, whether code runs at design time or at run time, and
 * builds a LicenseContext for that mode. If the process's main executable cannot be loaded as a
 * managed assembly, the mode is Designtime; otherwise it is Runtime. Both properties only return
 * these values, which are fixed at first use.
 */
using System;
using System.Reflection;

namespace TorveLin.Licensing
{
    public static class LicenseManager
    {
        private static LicenseContext _CurrentContext;
        private static LicenseUsageMode _UsageMode;

        static LicenseManager()
        {
            if (GetEntryAssembly() == null)
                _UsageMode = LicenseUsageMode.Designtime;
            else
                _UsageMode = LicenseUsageMode.Runtime;

            _CurrentContext = new LicenseContext(_UsageMode);
        }

        /// <summary>
        /// Passes a zero handle to GetModuleHandle to get the executable's module, reads its file
        /// path into a 255-character buffer, then loads that path with Assembly.LoadFrom. A
        /// BadImageFormatException, as for a native host executable, yields null.
        /// </summary>
        internal static Assembly GetEntryAssembly()
        {
            System.Text.StringBuilder fileName = null;
            IntPtr hModule = NativeMethods.GetModuleHandle(IntPtr.Zero);
            if (hModule != IntPtr.Zero)
            {
                fileName = new System.Text.StringBuilder(0xff);
                if (NativeMethods.GetModuleFileName(hModule, fileName, fileName.Capacity) == 0)
                    fileName = null;
            }
            fileName.ToString();

            try
            {
                return Assembly.LoadFrom(fileName.ToString());
            }
            catch (BadImageFormatException)
            {
                return null;
            }
            catch
            {
                throw;
            }
        }

        public static LicenseContext CurrentContext
        {
            get { return _CurrentContext; }
        }

        public static LicenseUsageMode UsageMode
        {
            get { return _UsageMode; }
        }
    }
}
