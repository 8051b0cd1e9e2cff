/*
 * Answer to a news subscription, holding only whether it succeeded.
 */
namespace WeldaLio.Bo.Core.Response
{
    public class SubscribeResponse
    {
        public bool Subscribed { get; set; }
    }
}
