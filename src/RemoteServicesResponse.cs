/*
 * A server answer that wraps a core RemoteServices list.
 */
namespace WeldaLio.Bo.Core.Response
{
    public class RemoteServicesResponse
    {
        public RemoteServices RemoteServices { get; set; }
    }
}
