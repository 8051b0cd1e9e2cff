namespace WeldaLio.Bo.Core
{
    /// <summary>
    /// An empty address means no proxy.
    /// </summary>
    public class ProxySettings
    {
        public string Address { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
