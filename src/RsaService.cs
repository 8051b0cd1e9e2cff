using System;
using System.Security.Cryptography;
using WeldaLio.Bo.Core;

namespace WeldaLio.Services.Encryption
{
    internal static class RsaService
    {
        /// <summary>
        /// A new 2048-bit key pair.
        /// </summary>
        public static RsaKey CreateRsaKey()
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048))
            {
                return new RsaKey() { Parameters = rsa.ExportParameters(true) };
            }
        }

        /// <summary>
        /// Reads the public part of a CSP key blob. False when the blob is no RSA key.
        /// </summary>
        public static bool ImportKey(byte[] blob, out RsaPublicKey publicKey)
        {
            publicKey = null;
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportCspBlob(blob);
                    publicKey = new RsaKey() { Parameters = rsa.ExportParameters(false) }.ToPublicKey();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
