using System.Text.RegularExpressions;

namespace WeldaLio.Services
{
    internal static class OrderCodeValidation
    {
        /// <summary>
        /// An order code of the online schemes is 8 to 40 letters and digits; the server checks the
        /// rest.
        /// </summary>
        public static bool VerifyCode(string code)
        {
            return code != null && Regex.IsMatch(code, "^[A-Za-z0-9]{8,40}$");
        }
    }
}
