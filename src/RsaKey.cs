using System.Security.Cryptography;

namespace WeldaLio.Bo.Core
{
    /// <summary>
    /// An RSA key pair, private part included.
    /// </summary>
    public class RsaKey
    {
        public RSAParameters Parameters { get; set; }

        public RsaPublicKey ToPublicKey()
        {
            return new RsaPublicKey() { Exponent = Parameters.Exponent, Modulus = Parameters.Modulus };
        }
    }
}
