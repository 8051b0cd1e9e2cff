/*
 * Asks to unbind several platform bindings under one license code.
 */
namespace WeldaLio.Bo.Core.Request
{
    public class UnbindManyHardwareRequest : RequestBase
    {
        public PlatformBindings[] PlatformsBindings { get; set; }
        public string LicenseCode { get; set; }
    }
}
