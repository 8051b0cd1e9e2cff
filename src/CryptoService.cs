using System.Linq;
using System.Security.Cryptography;
using WeldaLio.Bo.Core;

namespace WeldaLio.Services.Encryption
{
    /// <summary>
    /// Hands a symmetric key to the holder of an RSA key: the key's bytes followed by the vector's,
    /// encrypted with OAEP padding.
    /// </summary>
    internal static class CryptoService
    {
        private const int VectorLength = 16;

        public static byte[] Encrypt(SymmetricKey key, RsaPublicKey publicKey)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(new RSAParameters() { Exponent = publicKey.Exponent, Modulus = publicKey.Modulus });
                return rsa.Encrypt(key.Key.Concat(key.Vector).ToArray(), true);
            }
        }

        /// <summary>
        /// The symmetric key that Encrypt sent to this RSA key. False when it was sent to another.
        /// </summary>
        public static bool FirstDecryptThenDeserialize(byte[] data, RsaKey rsaKey, out object symmetricKey)
        {
            symmetricKey = null;
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(rsaKey.Parameters);
                    byte[] keyAndVector = rsa.Decrypt(data, true);
                    int keyLength = keyAndVector.Length - VectorLength;
                    symmetricKey = new SymmetricKey()
                    {
                        Key = keyAndVector.Take(keyLength).ToArray(),
                        Vector = keyAndVector.Skip(keyLength).ToArray()
                    };
                }
            }
            catch (CryptographicException)
            {
                return false;
            }
            return true;
        }
    }
}
