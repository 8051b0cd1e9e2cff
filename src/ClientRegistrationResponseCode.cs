namespace WeldaLio.Constants
{
    /// <summary>
    /// Ok and the computer-limit codes come from the server. Success means the registration is stored.
    /// </summary>
    public enum ClientRegistrationResponseCode
    {
        Ok,
        ComputersLimit,
        ComputersLimitUnbindAllowed,
        WrongLicenseCode,
        CannotRegister,
        Success
    }
}
