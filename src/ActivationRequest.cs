namespace WeldaLio.Bo.Core.Request
{
    public class ActivationRequest : RequestBase
    {
        public PlatformBindings CurrentBindings { get; set; }
    }
}
