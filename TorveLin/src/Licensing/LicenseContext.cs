using System;

namespace TorveLin.Licensing
{
    /// <summary>
    /// Holds the usage mode the LicenseManager found at start-up.
    /// </summary>
    public class LicenseContext
    {
        private LicenseUsageMode _UsageMode;

        public LicenseContext(LicenseUsageMode usageMode)
        {
            _UsageMode = usageMode;
        }

        public LicenseUsageMode UsageMode
        {
            get { return _UsageMode; }
        }
    }
}
