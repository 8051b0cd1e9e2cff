/*
 * Relative URL and version of one service in the stored list.
 */
namespace WeldaLio.Bo.Core
{
    public class LicenseService
    {
        public string RelativeUrl { get; set; }
        public int Version { get; set; }
    }
}
