/*
 * Key and vector bytes of the AES key, which LicenseContext maps to the core key.
 */
namespace WeldaLio.Bo.PluginsXml
{
    public class SymmetricKey
    {
        public byte[] Key { get; set; }
        public byte[] Vector { get; set; }
    }
}
