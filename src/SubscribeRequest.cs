/*
 * News subscription request: an email address plus the inherited client public key.
 */
namespace WeldaLio.Bo.Core.Request
{
    public class SubscribeRequest : RequestBase
    {
        public string Email { get; set; }
    }
}
