using System;

namespace TorveLin.Licensing
{
    /// <summary>
    /// Tells whether the library runs inside a program or inside a designer.
    /// </summary>
    public enum LicenseUsageMode
    {
        Runtime,
        Designtime
    }
}
