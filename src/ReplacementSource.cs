namespace WeldaLio.Constants
{
    /// <summary>
    /// The order follows PopupForm.htmlPictures.
    /// </summary>
    public enum ReplacementSource
    {
        WavyImage,
        SpacerImage
    }
}
