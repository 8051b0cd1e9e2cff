/*
 * Options for the popup window; LicenseContext passes HowToClose, and whether ShowActivationType
 * is DoNotShow, to the registration service.
 */
using WeldaLio.Bo.PluginsXml;

namespace WeldaLio.Bo.Core
{
    public class PopupWindowSettings
    {
        public ShowActivationPopupType? ShowActivationType { get; set; }
        public PopupCloseBehavior HowToClose { get; set; }
        public bool UseTopMostFlag { get; set; }
        public bool? UseAutoClose { get; set; }
        public int? AutoCloseMins { get; set; }
        public SupportSettings Support { get; set; }
    }
}
