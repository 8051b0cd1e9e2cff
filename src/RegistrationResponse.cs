/*
 * The server's answer to a registration; ClientRegistrationWorker turns it into a
 * LocalRegistration for storing.
 */
using WeldaLio.Constants;

namespace WeldaLio.Bo.Core.Response
{
    public class RegistrationResponse
    {
        public ClientRegistrationResponseCode ResponseCode { get; set; }
        public string Message { get; set; }
        public LicenseInfo LicenseInfo { get; set; }
        public string LicenseCode { get; set; }
    }
}
