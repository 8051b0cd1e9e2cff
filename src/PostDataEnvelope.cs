using System;
using System.Linq;
using System.Runtime.InteropServices;
using WeldaLio.Bo;

namespace WeldaLio.Services.Encryption
{
    /// <summary>
    /// The binary envelope of every exchange: a header, the encrypted key, then the encrypted
    /// content. The header names the request type, both lengths and the client, and carries the
    /// CRC-8 of key and content.
    /// </summary>
    internal static class PostDataEnvelope
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct Header
        {
            public int RequestType;
            public int KeyLength;
            public int ContentLength;
            public Guid ClientGuid;
            public byte Checksum;
        }

        private static readonly int HeaderSize = Marshal.SizeOf(typeof(Header));

        public static byte[] BuildRequestPostData(RequestType requestType, byte[] key, byte[] content, Guid clientGuid)
        {
            byte[] body = key.Concat(content).ToArray();
            Header header = new Header()
            {
                RequestType = (int)requestType,
                KeyLength = key.Length,
                ContentLength = content.Length,
                ClientGuid = clientGuid,
                Checksum = Crc8Calculator.Compute(body)
            };
            return StructMarshaler.StructToBytes(header).Concat(body).ToArray();
        }

        /// <summary>
        /// False for another request type, lengths that do not add up to the data, or a bad checksum.
        /// </summary>
        public static bool ExtractDataFromRequestPostData(RequestType requestType, byte[] postData, out byte[] key, out byte[] content)
        {
            key = null;
            content = null;
            object read = StructMarshaler.StructFromBytes(postData, typeof(Header));
            if (read == null) return false;
            Header header = (Header)read;
            if (header.RequestType != (int)requestType || header.KeyLength < 0 || header.ContentLength < 0 ||
                (long)HeaderSize + header.KeyLength + header.ContentLength != postData.Length) return false;
            byte[] body = postData.Skip(HeaderSize).ToArray();
            if (Crc8Calculator.Compute(body) != header.Checksum) return false;
            key = body.Take(header.KeyLength).ToArray();
            content = body.Skip(header.KeyLength).ToArray();
            return true;
        }
    }
}
