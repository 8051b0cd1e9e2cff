namespace WeldaLio.Constants
{
    /// <summary>
    /// The order follows PopupForm.pictureFileNames.
    /// </summary>
    public enum CertificateKind
    {
        Activation,
        Registration,
        Renewal
    }
}
