namespace WeldaLio.Bo.Core
{
    /// <summary>
    /// The hardware fingerprint of a platform. Equal fingerprints have the same platform type and
    /// the same binding codes in the same order; display codes take no part.
    /// </summary>
    public class PlatformBindings
    {
        public PlatformType PlatformType { get; set; }
        public BindingCode[] BindingCodes { get; set; }
        public DisplayCode[] DisplayCodes { get; set; }

        public override bool Equals(object obj)
        {
            PlatformBindings other = obj as PlatformBindings;
            return other != null && other.PlatformType == PlatformType && ArrayUtils.ArrayEquals(BindingCodes, other.BindingCodes);
        }

        public override int GetHashCode()
        {
            return PlatformType.GetHashCode();
        }
    }
}
