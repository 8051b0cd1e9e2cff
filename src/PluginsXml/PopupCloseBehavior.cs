/*
 * How a popup closes; LicenseContext passes HowToClose to the registration service.
 */
namespace WeldaLio.Bo.PluginsXml
{
    public enum PopupCloseBehavior
    {
        CloseWindow,
        CloseSoftware,
        KeepWindowOpen
    }
}
