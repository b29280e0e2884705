using System;

namespace TorveLin
{
    /// <summary>
    /// Names the kind of platform the library runs on.
    /// </summary>
    public enum HostPlatformID
    {
        Desktop,
        WindowsCE,
        PocketPC,
        Smartphone,
        SmartphoneApplication,
        SmartphoneOs
    }
}
