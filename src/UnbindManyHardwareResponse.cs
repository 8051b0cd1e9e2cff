/*
 * Holds an array of unbind results; the two-argument constructor fills it with exactly one result
 * built from its message and code.
 */
namespace WeldaLio.Bo.Core.Response
{
    public class UnbindManyHardwareResponse
    {
        /// <summary>
        /// Leaves UnbindResults null, so readers of a response built this way must check for null.
        /// </summary>
        public UnbindManyHardwareResponse()
        {
        }

        /// <summary>
        /// One result with the given message and code.
        /// </summary>
        public UnbindManyHardwareResponse(string message, UnbindHardwareResponseCode responseCode)
        {
            UnbindResults = new[] { new UnbindHardwareResult() { Message = message, ResponseCode = responseCode } };
        }

        public UnbindHardwareResult[] UnbindResults { get; set; }
    }
}
