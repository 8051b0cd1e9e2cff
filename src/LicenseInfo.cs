using System;

namespace WeldaLio.Bo.Core
{
    /// <summary>
    /// Null dates mean the license never expires or never needs renewal.
    /// </summary>
    public class LicenseInfo
    {
        public DateTime? ExpiryDate { get; set; }
        public DateTime? RenewalDate { get; set; }
    }
}
