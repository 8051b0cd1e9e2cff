/*
 * Whether the activation popup shows; DoNotShow reaches the registration service as true.
 */
namespace WeldaLio.Bo.PluginsXml
{
    public enum ShowActivationPopupType
    {
        Show,
        DoNotShow
    }
}
