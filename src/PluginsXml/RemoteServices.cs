/*
 * Server and service lists from the project XML; LicenseContext maps them to the core type.
 */
namespace WeldaLio.Bo.PluginsXml
{
    public class RemoteServices
    {
        public LicenseServer[] LicenseServers { get; set; }
        public LicenseService[] LicenseServices { get; set; }
    }
}
