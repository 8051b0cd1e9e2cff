/*
 * The outcome of one unbind: a message and a response code, both set only in the constructor.
 */
namespace WeldaLio.Bo.Core.Local
{
    public class LocalUnbindHardwareResult
    {
        public LocalUnbindHardwareResult(string message, LocalUnbindHardwareResponseCode responseCode)
        {
            Message = message;
            ResponseCode = responseCode;
        }

        public string Message { get; private set; }
        public LocalUnbindHardwareResponseCode ResponseCode { get; private set; }
    }
}
