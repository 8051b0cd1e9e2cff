namespace WeldaLio.Bo.Core
{
    public class DisplayCode
    {
        public string Key { get; set; }
        public string Code { get; set; }
    }
}
