/*
 * Host and version of one license server in the stored list.
 */
namespace WeldaLio.Bo.Core
{
    public class LicenseServer
    {
        public string Host { get; set; }
        public int Version { get; set; }
    }
}
