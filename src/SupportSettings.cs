/*
 * Pairs a popup support type with a support source string.
 */
using WeldaLio.Bo.PluginsXml;

namespace WeldaLio.Bo.Core
{
    public class SupportSettings
    {
        public PopupSupportType SupportType { get; set; }
        public string SupportSource { get; set; }
    }
}
