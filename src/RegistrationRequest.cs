/*
 * Carries a license code, as LicenseContext passes it, and the computer's bindings.
 */
namespace WeldaLio.Bo.Core.Request
{
    public class RegistrationRequest : RequestBase
    {
        public string LicenseCode { get; set; }
        public PlatformBindings CurrentBindings { get; set; }
    }
}
