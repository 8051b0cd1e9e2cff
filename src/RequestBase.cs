/*
 * Base of the request classes, which gives each one the client's RSA public key.
 */
namespace WeldaLio.Bo.Core.Request
{
    public class RequestBase
    {
        public RsaPublicKey ClientRsaPublicKey { get; set; }
    }
}
