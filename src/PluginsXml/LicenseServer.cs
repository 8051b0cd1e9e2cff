/*
 * Host and version of one server in the project XML's list.
 */
namespace WeldaLio.Bo.PluginsXml
{
    public class LicenseServer
    {
        public string Host { get; set; }
        public int Version { get; set; }
    }
}
