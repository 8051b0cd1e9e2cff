/*
 * Relative URL and version of one service in the project XML's list.
 */
namespace WeldaLio.Bo.PluginsXml
{
    public class LicenseService
    {
        public string RelativeUrl { get; set; }
        public int Version { get; set; }
    }
}
