/*
 * Lists the popup kinds; PopupPresenter turns each one into a page file name, a client size and a
 * window title.
 */
namespace WeldaLio.Constants
{
    /// <summary>
    /// Each member names a page, Pages/&lt;language&gt;/&lt;member&gt;.htm.
    /// </summary>
    public enum PopupType
    {
        TrialActivationDirectly,
        TrialActivationByEmail,
        TrialRegistrationDirectly,
        TrialRegistrationByEmail,
        RetailRegistrationDirectly,
        RetailRegistrationByEmail,
        LicenseRenewalDirectly,
        LicenseRenewalByEmail
    }
}
