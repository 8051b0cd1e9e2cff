namespace WeldaLio.Constants
{
    /// <summary>
    /// Outcome of writing a certificate request or applying a certificate answer from a file.
    /// </summary>
    public enum ClientRegistrationRequestResponseCode
    {
        Success,
        CannotSaveFile,
        CannotApplyFile
    }
}
