using System.Text.RegularExpressions;

namespace WeldaLio.Services
{
    internal static class LicenseCodeFormat
    {
        /// <summary>
        /// Separators that people type between the groups of a code: dashes and white space.
        /// </summary>
        public static readonly Regex IgnoredCharacters = new Regex(@"[-\s]");
    }
}
