namespace WeldaLio.Bo.Core
{
    /// <summary>
    /// AES key and initialization vector.
    /// </summary>
    public class SymmetricKey
    {
        public byte[] Key { get; set; }
        public byte[] Vector { get; set; }
    }
}
