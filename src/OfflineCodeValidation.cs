using System.Text;
using System.Text.RegularExpressions;

namespace WeldaLio.Services
{
    /// <summary>
    /// License codes have 25 letters and digits, renewal codes 20. In both the last two are the hex
    /// CRC-8 of the ASCII of the others, upper-cased.
    /// </summary>
    internal static class OfflineCodeValidation
    {
        public static bool VerifyLicenseCode(string code)
        {
            return HasValidChecksum(code, 25);
        }

        public static bool VerifyRenewalCode(string code)
        {
            return HasValidChecksum(code, 20);
        }

        private static bool HasValidChecksum(string code, int length)
        {
            if (code == null || !Regex.IsMatch(code, "^[A-Za-z0-9]{" + length + "}$")) return false;
            code = code.ToUpperInvariant();
            byte checksum = Crc8Calculator.Compute(Encoding.ASCII.GetBytes(code.Substring(0, length - 2)));
            return checksum.ToString("X2") == code.Substring(length - 2);
        }
    }
}
