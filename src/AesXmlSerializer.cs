using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using WeldaLio.Bo.Core;

namespace WeldaLio.Services.Encryption
{
    /// <summary>
    /// XML serialization under AES with a symmetric key, for messages and local files alike.
    /// </summary>
    internal static class AesXmlSerializer
    {
        public static byte[] Serialize(XmlSerializer serializer, SymmetricKey key, object toSerialize)
        {
            using (Aes aes = Aes.Create())
            using (MemoryStream stream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(stream, aes.CreateEncryptor(key.Key, key.Vector), CryptoStreamMode.Write))
                {
                    serializer.Serialize(cryptoStream, toSerialize);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// False when the data was made with another key, is damaged or does not deserialize.
        /// </summary>
        public static bool TryDeserialize(XmlSerializer serializer, SymmetricKey key, byte[] data, out object deserialized)
        {
            deserialized = null;
            try
            {
                using (Aes aes = Aes.Create())
                using (CryptoStream cryptoStream = new CryptoStream(new MemoryStream(data), aes.CreateDecryptor(key.Key, key.Vector), CryptoStreamMode.Read))
                {
                    deserialized = serializer.Deserialize(cryptoStream);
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
