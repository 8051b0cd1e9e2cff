using System;

namespace WeldaLio.Bo.Core.Response
{
    public class ActivationResponse
    {
        public DateTime TrialEnd { get; set; }
        public int? LaunchLimit { get; set; }
    }
}
