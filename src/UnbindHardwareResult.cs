/*
 * One unbind outcome: a response code with its message text.
 */
namespace WeldaLio.Bo.Core.Response
{
    public class UnbindHardwareResult
    {
        public string Message { get; set; }
        public UnbindHardwareResponseCode ResponseCode { get; set; }
    }
}
