namespace WeldaLio.Constants
{
    /// <summary>
    /// Ok comes from the server. Success means the renewal is stored.
    /// </summary>
    public enum ClientRenewalResponseCode
    {
        Ok,
        WrongRenewalCode,
        WrongLicenseCode,
        CannotRenew,
        Success
    }
}
