namespace WeldaLio.Bo.Core
{
    /// <summary>
    /// A hashed hardware value under a short key. Two codes are equal when key and hash are.
    /// </summary>
    public class BindingCode
    {
        public string Key { get; set; }
        public string Sha2Code { get; set; }

        public override bool Equals(object obj)
        {
            BindingCode other = obj as BindingCode;
            return other != null && other.Key == Key && other.Sha2Code == Sha2Code;
        }

        public override int GetHashCode()
        {
            return (Key + Sha2Code).GetHashCode();
        }
    }
}
