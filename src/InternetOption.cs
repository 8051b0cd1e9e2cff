internal sealed partial class WinInetNative
{
    /// <summary>
    /// WinINet option numbers (INTERNET_OPTION_*).
    /// </summary>
    public enum InternetOption
    {
        Refresh = 37,
        Proxy = 38,
        SettingsChanged = 39,
        PerConnectionOption = 75
    }
}
