/*
 * The public half of an RSA key, as raw exponent and modulus bytes.
 */
namespace WeldaLio.Bo.Core
{
    public class RsaPublicKey
    {
        public byte[] Exponent { get; set; }
        public byte[] Modulus { get; set; }
    }
}
