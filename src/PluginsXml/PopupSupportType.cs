/*
 * Two support kinds, web page or e-mail, as project XML values.
 */
namespace WeldaLio.Bo.PluginsXml
{
    public enum PopupSupportType
    {
        WebPage,
        Email
    }
}
