using System;

namespace WeldaLio.Bo.Core.Local
{
    /// <summary>
    /// A null launch limit means the trial is limited by time alone.
    /// </summary>
    public class LocalActivation
    {
        public PlatformBindings CurrentBindings { get; set; }
        public DateTime TrialEnd { get; set; }
        public int? LaunchLimit { get; set; }
    }
}
