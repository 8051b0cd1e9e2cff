/*
 * A renewal answer in local form; LicenseContext applies it only when its code is Ok.
 */
using System;
using WeldaLio.Constants;

namespace WeldaLio.Bo.Core.Local
{
    public class LocalRenewal
    {
        public ClientRenewalResponseCode ClientResponseCode { get; set; }
        public string Message { get; set; }
        public LicenseInfo LicenseInfo { get; set; }
        public Guid PublicId { get; set; }
    }
}
