using System.Security.Cryptography;
using WeldaLio.Bo.Core;

namespace WeldaLio.Services.Encryption
{
    internal sealed class SymmetricKeyGenerator
    {
        /// <summary>
        /// A new random AES-256 key and vector.
        /// </summary>
        public SymmetricKey Generate()
        {
            using (Aes aes = Aes.Create())
            {
                return new SymmetricKey() { Key = aes.Key, Vector = aes.IV };
            }
        }
    }
}
