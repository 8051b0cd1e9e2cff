/*
 * Holds a renewal code and a license code, plus the client public key inherited from RequestBase.
 */
namespace WeldaLio.Bo.Core.Request
{
    public class RenewalRequest : RequestBase
    {
        public string RenewalCode { get; set; }
        public string LicenseCode { get; set; }
    }
}
