/*
 * The registration record that LocalRegistrationStore saves; LicenseContext treats a loaded record
 * as registered and reads its code and dates.
 */
using System;
using WeldaLio.Constants;

namespace WeldaLio.Bo.Core.Local
{
    public class LocalRegistration
    {
        public ClientRegistrationResponseCode ClientResponseCode { get; set; }
        public string Message { get; set; }
        public LicenseInfo LicenseInfo { get; set; }
        public Guid[] RenewalPublicIds { get; set; }
        public string LicenseCode { get; set; }
    }
}
