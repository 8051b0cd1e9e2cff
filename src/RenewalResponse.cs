/*
 * Answer to a renewal: a result code, a message text, license details and a public id.
 */
using System;
using WeldaLio.Constants;

namespace WeldaLio.Bo.Core.Response
{
    public class RenewalResponse
    {
        public ClientRenewalResponseCode ResponseCode { get; set; }
        public string Message { get; set; }
        public LicenseInfo LicenseInfo { get; set; }
        public Guid PublicId { get; set; }
    }
}
