namespace WeldaLio.Bo.Core
{
    /// <summary>
    /// The server list. A service URL is the host of a server followed by the relative URL of the service
    /// with the same version.
    /// </summary>
    public class RemoteServices
    {
        public LicenseServer[] LicenseServers { get; set; }
        public LicenseService[] LicenseServices { get; set; }
    }
}
