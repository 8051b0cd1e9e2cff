namespace WeldaLio.Constants
{
    public enum ClientActivationResponseCode
    {
        Success,
        CannotActivate,
        TrialIsExpired
    }
}
