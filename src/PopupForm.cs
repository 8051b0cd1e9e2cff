using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using WeldaLio.Bo.PluginsXml;
using WeldaLio.Constants;
using WeldaLio.Forms;

internal sealed partial class PopupForm : Form
{
    /// <summary>
    /// Gives the client size, start URI and page-existence check for each PopupType, and receives
    /// language changes.
    /// </summary>
    private readonly PopupPresenter presenter;
    /// <summary>
    /// Holds licence state and operations; nearly every handler reads Settings from it, so it and
    /// its Settings must be non-null when the constructor runs.
    /// </summary>
    private readonly LicenseContext viewmodel;
    /// <summary>
    /// Built once in the constructor; it reports certificate-save failures and also shows the
    /// renewal and newsletter success messages.
    /// </summary>
    private readonly ErrorDialog errorDialog;
    /// <summary>
    /// Set in PopupForm_Load; the countdown in SetTitle and Timer1_Tick is measured from it, so it
    /// holds DateTime.MinValue until Load runs.
    /// </summary>
    private DateTime startTime;
    /// <summary>
    /// Type of the page now shown; NavigateToPage sets it before navigating, so DocumentCompleted
    /// handling, the title and CloseWindow all see the new type.
    /// </summary>
    private PopupType currentPopupType;
    /// <summary>
    /// Owns timer1, so disposing it in Dispose also disposes the timer.
    /// </summary>
    private IContainer components;
    private WebBrowser webBrowser1;
    /// <summary>
    /// Ticks every 1000 ms once enabled; stays off until Load turns it on.
    /// </summary>
    private Timer timer1;

    /// <summary>
    /// Only stores collaborators and builds controls; the first page is loaded later in
    /// PopupForm_Load, once the window handle exists.
    /// </summary>
    public PopupForm(LicenseContext viewmodel, PopupPresenter presenter, PopupType current)
    {
        this.presenter = presenter;
        currentPopupType = current;
        this.viewmodel = viewmodel;

        // A null ShowActivationType counts as showing, so doNotShow is true only for an explicit
        // DoNotShow value.
        var doNotShow = viewmodel.Settings.ShowActivationType.HasValue &&
                        viewmodel.Settings.ShowActivationType.Value == ShowActivationPopupType.DoNotShow;
        errorDialog = new ErrorDialog(viewmodel.SoftwareName, viewmodel.Settings.HowToClose, doNotShow);

        // Creates webBrowser1 and timer1 and wires their events, so no member may touch them
        // before this call.
        InitializeComponent();

        Icon = AppResources.GetAppIcon();
        TopMost = viewmodel.Settings.UseTopMostFlag;
    }

    /// <summary>
    /// Tag names, compared in upper case, whose child elements ConfigureTagsRecursive descends
    /// into.
    /// </summary>
    private static readonly string[] popupCodeElements = { "BUYNOWPARAGRAPH1", "BUYNOWPARAGRAPH2" };
    /// <summary>
    /// Indexed by the integer value of CertificateKind in BrowseFileToSave; each entry passes
    /// through string.Format with the cleaned software name, which changes an entry only where it
    /// holds a {0} placeholder.
    /// </summary>
    private static readonly string[] pictureFileNames = { "activationcodes.png", "registrationcodes.png", "renewalcodes.png" };
    /// <summary>
    /// Positions line up with ReplacementSource: the index of a matching entry becomes the
    /// ReplacementSource value in TryParsePictureScriptFromHtml.
    /// </summary>
    private static readonly string[] htmlPictures = { "controlPanelImage", "licenseCodePaywall" };

    /// <summary>
    /// Reloads the page type already shown; used by Load for the first page and by ChangeLanguage.
    /// </summary>
    private void NavigateToCurrentPage()
    {
        NavigateToPage(currentPopupType);
    }

    /// <summary>
    /// The order matters: the type is stored first so size, URI and title lookups and the later
    /// DocumentCompleted work all use the new type, and the form is resized before CenterToScreen
    /// so centering uses the final size.
    /// </summary>
    private void NavigateToPage(PopupType type)
    {
        currentPopupType = type;
        
        var size = presenter.GetClientSize(currentPopupType);
        ClientSize = size;

        var navigateUri = presenter.GetStartUri(currentPopupType);
        // WebBrowser.Navigate returns before the page has loaded; page setup happens later in
        // WebBrowser1_DocumentCompleted.
        webBrowser1.Navigate(navigateUri);

        SetTitle();
        CenterToScreen();
    }

    /// <summary>
    /// Adds a countdown to the caption only when UseAutoClose is set and true; both null and false
    /// give the bare caption.
    /// </summary>
    private void SetTitle()
    {
        var caption = PopupPresenter.GetWindowText(currentPopupType);

        if (viewmodel.Settings.UseAutoClose.HasValue)
        {
            if (viewmodel.Settings.UseAutoClose.Value)
            {
                // A null AutoCloseMins counts as 5 minutes for this display only; Timer1_Tick
                // turns the timer off when it is null.
                var minutes = viewmodel.Settings.AutoCloseMins ?? 5;
                var timeLeft = startTime.AddMinutes(minutes) - DateTime.Now;
                // Minutes and Seconds are TimeSpan components, not totals, so any hours drop out:
                // with 65 minutes left, Hours is 1, Minutes 5 and Seconds 0, and the title ends in
                // " (05:00)".
                var timeLeftStr = string.Format(" ({0:00}:{1:00})", timeLeft.Minutes, timeLeft.Seconds);
                Text = caption + timeLeftStr;
            }
            else
            {
                Text = caption;
            }
        }
        else
        {
            Text = caption;
        }
    }

    /// <summary>
    /// On OK, fileName holds the chosen path, and the dialog adds the .zip default extension when
    /// none is typed; any other result returns false with fileName empty.
    /// </summary>
    private bool BrowseFileToSave(CertificateKind kind, out string fileName)
    {
        // Removes every character outside A-Z, a-z, 0-9 and underscore, so "My App 2.0" becomes
        // "MyApp20".
        var defaultFileName = Regex.Replace(viewmodel.SoftwareName, @"[^A-Za-z0-9_]", "", RegexOptions.IgnoreCase);
        // Works only while CertificateKind values 0 to 2 match the array order; any other value
        // throws IndexOutOfRangeException.
        var file = string.Format(pictureFileNames[(int)kind], defaultFileName);
        fileName = string.Empty;

        using (var fileDialog = new SaveFileDialog())
        {
            fileDialog.Title = "Evderen Software - IS License Manager";
            fileDialog.CreatePrompt = false;
            fileDialog.InitialDirectory = FileLocations.GetUserDesktopPath();
            // The user is asked before an existing file is replaced, and CreatePrompt false means
            // no question is asked for a new name.
            fileDialog.OverwritePrompt = true;
            fileDialog.FileName = file;
            fileDialog.Filter = "ZIP Files (*.zip)|*.zip";
            fileDialog.DefaultExt = "zip";

            // Cancel or any other non-OK result returns false and leaves fileName as the empty
            // string set above.
            if (fileDialog.ShowDialog() != DialogResult.OK)
                return false;

            fileName = fileDialog.FileName;
        }
        return true;
    }

    /// <summary>
    /// Same contract as BrowseFileToSave, but picks an existing zip; callers only write the
    /// returned path into a page field and load nothing here.
    /// </summary>
    private bool BrowseFileToLoad(out string fileName)
    {
        fileName = string.Empty;

        using (var fileDialog = new OpenFileDialog())
        {
            fileDialog.Title = "Evderen Software - IS License Manager";
            fileDialog.InitialDirectory = FileLocations.GetUserDesktopPath();
            fileDialog.Filter = "ZIP Files (*.zip)|*.zip";
            fileDialog.DefaultExt = "zip";

            if (fileDialog.ShowDialog() != DialogResult.OK)
                return false;

            fileName = fileDialog.FileName;
        }
        return true;
    }
    
    /// <summary>
    /// Returns true when the event is handled, and the Navigating handler then cancels the
    /// navigation quietly; on false that handler cancels too but first shows the event name. False
    /// comes from a null browser or document, from failures in the three certificate-save cases,
    /// and from any EventId that has no case.
    /// </summary>
    private bool DoWorkForEvent(WebBrowser browser, EventId eventName, string sourceUri)
    {
        // Checked once here, so the cases below use browser.Document without their own null check.
        if (browser == null || browser.Document == null)
        {
            return false;
        }
        switch (eventName)
        {
            case EventId.ID_CHANGE_LANGUAGE:
                {
                    var lang = ExtractLangFromSourceUri(sourceUri);
                    ChangeLanguage(lang);
                    return true; // cancel further processing of event
                }
            case EventId.ID_CLOSE_WINDOW:
                // CloseWindow applies HowToClose, so this link may close the form, exit the
                // process or do nothing at all.
                CloseWindow();
                return true;
            case EventId.ID_OPEN_MELRERIX_SITE:
                ProcessLauncher.BrowserLauncher.OpenWithDefaultBrowser("https://www.melrerix.com/shop");
                return true;
            case EventId.ID_OPEN_SUPPORT:
                // SupportSource is used for both kinds: a web page opens in the default browser,
                // and any other type is taken as an email address and sent with a mailto: prefix.
                if (this.viewmodel.Settings.Support.SupportType == PopupSupportType.WebPage)
                    ProcessLauncher.BrowserLauncher.OpenWithDefaultBrowser(this.viewmodel.Settings.Support.SupportSource);
                else
                    ProcessLauncher.OpenUrl("mailto:" + this.viewmodel.Settings.Support.SupportSource);
                return true;
            case EventId.ID_GOTO_ACTIVATE_BY_EMAIL:
                NavigateToPage(PopupType.TrialActivationByEmail);
                return true;
            case EventId.ID_GOTO_ACTIVATE_DIRECTLY:
                NavigateToPage(PopupType.TrialActivationDirectly);
                return true;
            case EventId.ID_ACTIVATE_SOFTWARE:
                {
                    // The response code decides the next step: Success closes the form,
                    // CannotActivate moves to an email page, an expired trial closes or moves to
                    // direct registration according to HowToClose, and any other code stays on the
                    // page.
                    var result = viewmodel.DoActivation();
                    switch (result)
                    {
                        case ClientActivationResponseCode.Success:
                            Close();
                            return true;
                        case ClientActivationResponseCode.CannotActivate:
                            // NagScreen picks the trial or the retail variant of the follow-up
                            // email page.
                            var nextPopupType = viewmodel.NagScreen ? PopupType.TrialActivationByEmail : PopupType.RetailRegistrationByEmail;
                            // if next page doesn't exist, quit
                            if (presenter.CheckPageExists(nextPopupType))
                            {
                                NavigateToPage(nextPopupType);
                            }
                            return true;
                        case ClientActivationResponseCode.TrialIsExpired:
                            // Unlike the CannotActivate branch, this branch navigates without
                            // asking CheckPageExists first.
                            if (this.viewmodel.Settings.HowToClose == PopupCloseBehavior.CloseWindow)
                            {
                                Close();
                            }
                            else
                            {
                                // Reuses the nextPopupType declared in the CannotActivate section,
                                // because all sections of one switch share a scope; it is assigned
                                // here before use.
                                nextPopupType = viewmodel.NagScreen ? PopupType.TrialRegistrationDirectly : PopupType.RetailRegistrationDirectly;
                                NavigateToPage(nextPopupType);
                            }
                            return true;
                        default:
                            // do nothing
                            return true;
                    }
                }
            case EventId.ID_GOTO_REGISTER_BY_EMAIL:
                // NagScreen chooses between trial and retail registration pages, while the renewal
                // cases below have a single page each.
                NavigateToPage(viewmodel.NagScreen ? PopupType.TrialRegistrationByEmail : PopupType.RetailRegistrationByEmail);
                return true;
            case EventId.ID_GOTO_REGISTER_DIRECTLY:
                NavigateToPage(viewmodel.NagScreen ? PopupType.TrialRegistrationDirectly : PopupType.RetailRegistrationDirectly);
                return true;
            case EventId.ID_GOTO_RENEW_BY_EMAIL:
                NavigateToPage(PopupType.LicenseRenewalByEmail);
                return true;
            case EventId.ID_GOTO_RENEW_DIRECTLY:
                NavigateToPage(PopupType.LicenseRenewalDirectly);
                return true;
            case EventId.ID_PURCHASE_LICENSE_CODE:
                {
                    // A null or empty link shows a message and still returns true, so the
                    // Navigating handler adds no second message box.
                    var uri = viewmodel.PrivacyPolicyLink;
                    if (string.IsNullOrEmpty(uri))
                    {
                        MessageBox.Show(@"PURCHASE URL is not set");
                        return true;
                    }
                    ProcessLauncher.BrowserLauncher.OpenWithDefaultBrowser(uri);
                    return true;
                }
            case EventId.ID_PURCHASE_RENEWAL_CODE:
                {
                    // Same null-or-empty handling as the licence purchase case, using the renewal
                    // purchase link.
                    var uri = viewmodel.PurchaseRenewalLink;
                    if (string.IsNullOrEmpty(uri))
                    {
                        MessageBox.Show(@"PURCHASE URL is not set");
                        return true;
                    }
                    ProcessLauncher.BrowserLauncher.OpenWithDefaultBrowser(uri);
                    return true;
                }
            case EventId.ID_OPEN_PRIVACY_POLICY:
                ProcessLauncher.BrowserLauncher.OpenWithDefaultBrowser("http://www.melrerix.com/software-license-privacy-policy.html");
                return true;
            case EventId.ID_OPEN_RESTORE_LICENSE:
                ProcessLauncher.BrowserLauncher.OpenWithDefaultBrowser("https://www.melrerix.com/manage/restore");
                return true;
            case EventId.ID_PASTE_LICENSE_CODE:
                // With no text on the clipboard nothing happens; otherwise the first 40 characters
                // go into the id "3" field, which the register and renew cases read as the current
                // licence key.
                if (Clipboard.ContainsText())
                {
                    PasteCodeToForm(browser, ClipboardDataAsLicenseCode());
                }
                return true;
            case EventId.ID_PASTE_RENEWAL_CODE:
                {
                    // NOTE: limit clipboard reading to 40 chars
                    if (Clipboard.ContainsText())
                    {
                        // Renewal pastes go into regLicenseKey, the field read below as the new
                        // key, instead of the id "3" field.
                        var htmlElement = browser.Document.GetElementById("regLicenseKey");
                        if (htmlElement != null)
                        {
                            htmlElement.SetAttribute("value", ClipboardDataAsLicenseCode());
                        }
                    }
                    return true;
                }
            case EventId.ID_SAVE_ACTIVATION_CERTIFICATE:
                {
                    string fileName;
                    // A cancelled dialog counts as handled: nothing is saved and no message
                    // appears.
                    if (!BrowseFileToSave(CertificateKind.Activation, out fileName))
                    {
                        return true;
                    }
                    // A failed save reports through errorDialog and returns false. That makes the
                    // Navigating handler also show the event name in a message box.
                    var clientActivationResponseCode = viewmodel.SaveActivationCertificate(fileName);
                    if (clientActivationResponseCode != ClientActivationRequestResponseCode.Success)
                    {
                        errorDialog.ShowErrorReportAndQuit(clientActivationResponseCode.ToString());
                        return false;
                    }

                    return true;
                }
            case EventId.ID_SAVE_REGISTRATION_CERTIFICATE:
                {
                    string fileName;
                    if (!BrowseFileToSave(CertificateKind.Registration, out fileName))
                    {
                        return true;
                    }
                    // NOTE: can be null!
                    var licenseKeyField = browser.Document.GetElementById("3");
                    // A missing field leaves the key as an empty string instead of throwing; a
                    // found value is trimmed before it is saved.
                    var licenseKeyValue = string.Empty;
                    if (licenseKeyField != null)
                    {
                        licenseKeyValue = licenseKeyField.GetAttribute("value").Trim();
                    }
                    var registerResult = viewmodel.SaveRegistrationCertificate(fileName, licenseKeyValue);
                    if (registerResult != ClientRegistrationRequestResponseCode.Success)
                    {
                        errorDialog.ShowErrorReportAndQuit(registerResult.ToString());
                        return false;
                    }

                    return true;
                }
            case EventId.ID_SAVE_RENEWAL_CERTIFICATE:
                {
                    string fileName;
                    if (!BrowseFileToSave(CertificateKind.Renewal, out fileName))
                    {
                        return true;
                    }
                    // NOTE: can be null
                    var licenseKeyField = browser.Document.GetElementById("3");
                    var licenseKey = string.Empty;
                    if (licenseKeyField != null)
                    {
                        licenseKey = licenseKeyField.GetAttribute("value").Trim();
                    }
                    // A renewal needs two keys: regLicenseKey gives the new key and the id "3"
                    // field the current one, and the new key is passed first.
                    var newLicenseKeyField = browser.Document.GetElementById("regLicenseKey");
                    var newLicenseKey = string.Empty;
                    if (newLicenseKeyField != null)
                    {
                        newLicenseKey = newLicenseKeyField.GetAttribute("value").Trim();
                    }
                    var result = viewmodel.SaveRenewalCertificate(fileName, newLicenseKey, licenseKey);
                    if (result != ClientRenewalRequestResponseCode.Success)
                    {
                        errorDialog.ShowErrorReportAndQuit(result.ToString());
                        return false;
                    }

                    return true;
                }
            case EventId.ID_REGISTER_SOFTWARE:
                {
                    // Reads the current key the same way as the certificate saves: trimmed, or
                    // empty when the field is missing.
                    var licenseKeyField = browser.Document.GetElementById("3");
                    var licenseKey = string.Empty;
                    if (licenseKeyField != null)
                    {
                        licenseKey = licenseKeyField.GetAttribute("value").Trim();
                    }
                    // Only CannotRegister changes page, to the direct registration variant and
                    // only when that page exists; other failure codes leave the page as it is.
                    var registerResult = viewmodel.DoRegistration(licenseKey);
                    switch (registerResult)
                    {
                        case ClientRegistrationResponseCode.Success:
                            Close();
                            return true;
                        case ClientRegistrationResponseCode.CannotRegister:
                            var nextPopupType = viewmodel.NagScreen ? PopupType.TrialRegistrationDirectly : PopupType.RetailRegistrationDirectly;
                            if (presenter.CheckPageExists(nextPopupType))
                            {
                                NavigateToPage(nextPopupType);
                            }
                            return true;
                        default:
                            return true;
                    }
                }
            case EventId.ID_RENEW_LICENSE:
                {
                    var licenseKeyField = browser.Document.GetElementById("3");
                    var licenseKey = string.Empty;
                    if (licenseKeyField != null)
                    {
                        licenseKey = licenseKeyField.GetAttribute("value").Trim();
                    }
                    var newLicenseKeyField = browser.Document.GetElementById("regLicenseKey");
                    var newLicenseKey = string.Empty;
                    if (newLicenseKeyField != null)
                    {
                        newLicenseKey = newLicenseKeyField.GetAttribute("value").Trim();
                    }
                    // New key first, current key second, the same order as SaveRenewalCertificate.
                    var result = viewmodel.DoRenewal(newLicenseKey, licenseKey);
                    switch (result)
                    {
                        case ClientRenewalResponseCode.Success:
                            Close();
                            return true;
                        case ClientRenewalResponseCode.CannotRenew:
                            // CannotRenew moves to the email renewal page when it exists.
                            var nextPopupType = PopupType.LicenseRenewalByEmail;
                            if (presenter.CheckPageExists(nextPopupType))
                            {
                                NavigateToPage(nextPopupType);
                            }
                            return true;
                        default:
                            return true;
                    }
                }
            case EventId.ID_BROWSE_ACTIVATION_CERTIFICATE:
                {
                    // Each browse case writes the chosen path into its own page field
                    // (txtFileName, txtFileName_r or txtFileName_rn), and the matching
                    // by-certificate case reads it back from there.
                    string filename;
                    if (BrowseFileToLoad(out filename))
                    {
                        var fileNameField = browser.Document.GetElementById("txtFileName");
                        if (fileNameField != null)
                            fileNameField.SetAttribute("value", filename);
                    }
                    return true;
                }
            case EventId.ID_BROWSE_REGISTRATION_CERTIFICATE:
                {
                    string filename;
                    if (BrowseFileToLoad(out filename))
                    {
                        var fileNameField = browser.Document.GetElementById("txtFileName_r");
                        if (fileNameField != null)
                            fileNameField.SetAttribute("value", filename);
                    }
                    return true;
                }
            case EventId.ID_BROWSE_RENEWAL_CERTIFICATE:
                {
                    string filename;
                    if (BrowseFileToLoad(out filename))
                    {
                        var fileNameField = browser.Document.GetElementById("txtFileName_rn");
                        if (fileNameField != null)
                            fileNameField.SetAttribute("value", filename);
                    }
                    return true;
                }
            case EventId.ID_ACTIVATE_SOFTWARE_BY_CERTIFICATE:
                {
                    // The path is read from the page field, not kept from the browse step, and an
                    // empty string is passed on when the field is missing.
                    var filename = string.Empty;
                    var txtFileNameField = browser.Document.GetElementById("txtFileName");
                    if (txtFileNameField != null)
                    {
                        filename = txtFileNameField.GetAttribute("value");
                    }
                    // Only success closes the form; any failure leaves the page open with no
                    // message from this case.
                    var result = viewmodel.DoActivationByCertificateFile(filename);
                    if (ClientActivationRequestResponseCode.Success == result)
                    {
                        Close();
                    }
                    return true;
                }
            case EventId.ID_REGISTER_SOFTWARE_BY_CERTIFICATE:
                {
                    var filename = string.Empty;
                    var txtFileName_rField = browser.Document.GetElementById("txtFileName_r");
                    if (txtFileName_rField != null)
                    {
                        filename = txtFileName_rField.GetAttribute("value");
                    }
                    // Same pattern as activation by certificate, reading the txtFileName_r field.
                    var result = viewmodel.DoRegistrationByCertificateFile(filename);
                    if (ClientRegistrationRequestResponseCode.Success == result)
                    {
                        Close();
                    }
                    return true;
                }
            case EventId.ID_RENEW_LICENSE_BY_CERTIFICATE:
                {
                    var filename = string.Empty;
                    var txtFileName_rnField = browser.Document.GetElementById("txtFileName_rn");
                    if (txtFileName_rnField != null)
                    {
                        filename = txtFileName_rnField.GetAttribute("value");
                    }
                    // Reads the txtFileName_rn field; only success shows a message and closes, and
                    // failure stays silent here.
                    var result = viewmodel.DoRenewalByCertificateFile(filename);
                    if (ClientRenewalRequestResponseCode.Success == result)
                    {
                        // This success path goes through the same errorDialog call as the error
                        // paths before closing.
                        errorDialog.ShowErrorReportAndQuit("Your license is successfully renewed!");
                        Close();
                    }
                    return true;
                }
            case EventId.ID_SUBSCRIBE_FOR_NEWS:
                {
                    var emailField = browser.Document.GetElementById("txtEmail");
                    var email = string.Empty;
                    if (emailField != null)
                    {
                        email = emailField.GetAttribute("value").Trim();
                    }
                    // Only success shows a message; a failed subscription gets no feedback from
                    // this case.
                    var result = viewmodel.SubscribeToNews(email);
                    if (ClientSubscribeResult.Success == result)
                    {
                        errorDialog.ShowErrorReportAndQuit("You are now subscribed to our newsletter.");
                    }
                    return true;
                }
            case EventId.ID_OPEN_PROXY_SETTINGS:
                {
                    // proxy settings
                    var settingsForm = new FormProxySettings(viewmodel.ProxySettings);
                    // Shown modally over this form; the edited proxy settings are written back to
                    // the viewmodel only on OK.
                    if (settingsForm.ShowDialog(this) == DialogResult.OK)
                    {
                        viewmodel.ProxySettings = settingsForm.Proxy;
                    }
                    return true;
                }
        }
        // Reached only by EventId values with no case above, such as None.
        return false;
    }

    /// <summary>
    /// Callers check Clipboard.ContainsText first; a 52-character clip, for example, keeps
    /// characters 0 to 39 and shorter text comes back unchanged.
    /// </summary>
    private string ClipboardDataAsLicenseCode()
    {
        // NOTE: limit clipboard reading to 40 chars
        var clipboardText = Clipboard.GetText();
        if (clipboardText.Length > 40)
        {
            clipboardText = clipboardText.Substring(0, 40);
        }
        return clipboardText;
    }

    /// <summary>
    /// Writes into the element with id "3"; a null document or a page without that element is left
    /// alone.
    /// </summary>
    private void PasteCodeToForm(WebBrowser browser, string clipText)
    {
        if (browser.Document == null)
            return;
        var htmlElement = browser.Document.GetElementById("3");
        if (htmlElement != null)
        {
            htmlElement.SetAttribute("value", clipText);
        }
    }

    /// <summary>
    /// Hands the language to the presenter, then reloads the same page type so size, URI and title
    /// are fetched again.
    /// </summary>
    private void ChangeLanguage(string lang)
    {
        presenter.ChangeLanguage(lang);
        NavigateToCurrentPage();
    }

    private static EventId EventIdFromUri(string uri)
    {
        if (uri.IndexOf("res://", StringComparison.InvariantCultureIgnoreCase) != 0)
            return EventId.None;
        var eventNamePartMatch = PatternRegexes.EventIdPattern.Match(uri);
        if (!eventNamePartMatch.Success)
            return EventId.None;
        if (eventNamePartMatch.Groups.Count != 2)
            return EventId.None;
        var eventNamePart = eventNamePartMatch.Groups[1].Value;
        // Enum.Parse here is case-sensitive and throws ArgumentException when the captured text
        // names no EventId member, so link names must match a member exactly.
        return (EventId)Enum.Parse(typeof(EventId), eventNamePart);
    }

    private static string ExtractLangFromSourceUri(string uri)
    {
        if (uri.IndexOf("res://", StringComparison.InvariantCultureIgnoreCase) != 0)
            return string.Empty;
        var langMatch = PatternRegexes.LanguagePattern.Match(uri);
        if (!langMatch.Success)
            return string.Empty;
        if (langMatch.Groups.Count != 2)
            return string.Empty;
        return langMatch.Groups[1].Value;
    }

    /// <summary>
    /// Starts the element walk from Document.All, the page's full element collection.
    /// </summary>
    private void ConfigurePageForPaywall(WebBrowser browser)
    {
        if (browser.Document == null)
            return;
        ConfigureTagsRecursive(browser.Document.All);
    }

    /// <summary>
    /// The first loop rewrites the inner HTML of every element whose id starts with
    /// payWallH1BuyButton; only after it ends does the second loop descend into the child elements
    /// of tags listed in popupCodeElements.
    /// </summary>
    private void ConfigureTagsRecursive(HtmlElementCollection elements)
    {
        int i;
        for (i = 0; i < elements.Count; i++)
        {
            var e = elements[i];
            if (!string.IsNullOrEmpty(e.Id))
            {
                // IndexOf returning 0 is a case-insensitive prefix test, so an id such as
                // payWallH1BuyButton2 matches too.
                if (e.Id.IndexOf("payWallH1BuyButton", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    string updatedElementHtml;
                    if (TryGetUpdatedElementHtml(e.InnerHtml, out updatedElementHtml))
                    {
                        e.InnerHtml = updatedElementHtml;
                    }
                }
            }
        }

        for (i = 0; i < elements.Count; i++)
        {
            var e = elements[i];
            if (!IsControlNeededForEvents(e.TagName))
                continue;
            ConfigureTagsRecursive(e.All);
        }
    }

    /// <summary>
    /// Needs the text CreateWordImage, then takes the first TokenPattern match, such as
    /// "CreateWordImage( 3 )". The lower-cased match is compared with each htmlPictures entry, and
    /// the index of an equal entry becomes the ReplacementSource. The rule keeps the match in its
    /// original case so the later Replace can find it.
    /// </summary>
    private bool TryParsePictureScriptFromHtml(string html, out ReplacementRule rule)
    {
        rule = null;
        if (string.IsNullOrEmpty(html))
            return false;
        // Cheap substring test before the regex runs; HTML without the call name fails at once.
        if (html.IndexOf("CreateWordImage", StringComparison.InvariantCultureIgnoreCase) < 0)
            return false;
        var match = PatternRegexes.TokenPattern.Match(html);
        if (!match.Success)
            return false;
        var theTagHtmlText = match.Value;
        var stringForComparison = theTagHtmlText.ToLower();
        for (var i = 0; i < htmlPictures.Length; i++)
        {
            if (string.Compare(htmlPictures[i], stringForComparison, StringComparison.InvariantCulture) != 0)
                continue;
            rule = new ReplacementRule((ReplacementSource)i, theTagHtmlText);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Upper-cases the tag name and compares it ordinally with each listed name, so the result
    /// ignores the tag's case and is true on the first exact match.
    /// </summary>
    private bool IsControlNeededForEvents(string input)
    {
        var tagName = input.ToUpper();
        foreach (var str in popupCodeElements)
        {
            if (string.CompareOrdinal(str, tagName) != 0)
                continue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces every occurrence of the matched call text with the markup from GeneratePictureTag;
    /// false leaves updatedText null and the element unchanged.
    /// </summary>
    private bool TryGetUpdatedElementHtml(string originalText, out string updatedText)
    {
        updatedText = null;
        if (string.IsNullOrEmpty(originalText))
            return false;
        ReplacementRule pictureTag;
        if (TryParsePictureScriptFromHtml(originalText, out pictureTag))
        {
            var pictureHtml = GeneratePictureTag(pictureTag.GetSource());
            updatedText = originalText.Replace(pictureTag.GetMatchedText(), pictureHtml);
            return true;
        }
        return false;
    }

    /// <summary>
    /// WavyImage gives viewmodel.WavyImage and SpacerImage gives the software name; any other
    /// source gives an empty string, which Replace would use to delete the matched text.
    /// </summary>
    private string GeneratePictureTag(ReplacementSource source)
    {
        if (source == ReplacementSource.WavyImage)
            return viewmodel.WavyImage;
        if (source == ReplacementSource.SpacerImage)
        {
            return viewmodel.SoftwareName;
        }
        return string.Empty;
    }

    /// <summary>
    /// On registration and renewal pages, a non-empty viewmodel.RegistrationCode is pasted into the
    /// id "3" field after each load; other page types and an empty code change nothing.
    /// </summary>
    private void DispatchPageEvents(WebBrowser browser)
    {
        if (browser.Document == null)
            return;
        switch (currentPopupType)
        {
            case PopupType.TrialRegistrationDirectly:
            case PopupType.TrialRegistrationByEmail:
            case PopupType.RetailRegistrationDirectly:
            case PopupType.RetailRegistrationByEmail:
                {
                    var registrationCode = viewmodel.RegistrationCode;
                    if (string.IsNullOrEmpty(registrationCode))
                    {
                        return;
                    }
                    PasteCodeToForm(browser, registrationCode);
                    return;
                }
            case PopupType.LicenseRenewalDirectly:
            case PopupType.LicenseRenewalByEmail:
                {
                    var registrationCode = viewmodel.RegistrationCode;
                    if (string.IsNullOrEmpty(registrationCode))
                    {
                        return;
                    }
                    PasteCodeToForm(browser, registrationCode);
                    return;
                }
        }
    }

    /// <summary>
    /// Calls the page's setup function, chosen by page type, with licence state read from the
    /// viewmodel at load time; page types with no case here get no script call.
    /// </summary>
    private void ConfigurePageScripts(WebBrowser browser)
    {
        if (browser.Document == null)
            return;
        switch (currentPopupType)
        {
            case PopupType.TrialRegistrationDirectly:
            case PopupType.TrialRegistrationByEmail:
                {
                    var isActivated = viewmodel.IsActivated;
                    var isRegistered = viewmodel.IsRegistered;
                    var isLicenseExpired = viewmodel.IsLicenseExpired;
                    var isRenewalNeeded = viewmodel.IsRenewalNeeded;
                    // Trial time left in whole minutes, passed to the page with the launch-limit
                    // values.
                    var minutesLeft = viewmodel.GetTrialTimeLeft(Dimension.Minutes);
                    var isLaunchLimited = viewmodel.IsLaunchLimited;
                    var launchesLeft = viewmodel.LaunchesLeft;
                    PopupScripts.InvokeSetTrialOptions(browser.Document, isActivated, isRegistered, isLicenseExpired,
                        isRenewalNeeded, minutesLeft, isLaunchLimited, launchesLeft);
                    return;
                }
            case PopupType.RetailRegistrationDirectly:
            case PopupType.RetailRegistrationByEmail:
                {
                    var isLicenseExpired = viewmodel.IsLicenseExpired;
                    var isRenewalNeeded = viewmodel.IsRenewalNeeded;
                    PopupScripts.InvokeSetRetailOptions(browser.Document, isLicenseExpired, isRenewalNeeded);
                    return;
                }
            case PopupType.TrialActivationDirectly:
            case PopupType.TrialActivationByEmail:
                {
                    // The int cast drops any fractional part, so 2.9 days becomes 2.
                    var daysRemaining = (int)viewmodel.DaysRemaining;
                    PopupScripts.InvokeSetDaysRemaining(browser.Document, daysRemaining);
                    return;
                }
            case PopupType.LicenseRenewalDirectly:
            case PopupType.LicenseRenewalByEmail:
                PopupScripts.InvokeResetRenewal(browser.Document);
                return;
        }
    }

    /// <summary>
    /// Runs for the close link and again from FormClosed. With CloseWindow it closes the form. With
    /// CloseSoftware it ends the process with exit code 0 when the licence state does not allow
    /// use, and otherwise closes the form. Any other value does nothing.
    /// </summary>
    private void CloseWindow()
    {
        if (viewmodel.Settings.HowToClose == PopupCloseBehavior.CloseWindow)
        {
            Close();
            return;
        }
        if (viewmodel.Settings.HowToClose != PopupCloseBehavior.CloseSoftware)
            return;

        // On activation pages only activation counts: without it the process exits; with it the
        // form closes and the checks below are skipped.
        if (currentPopupType == PopupType.TrialActivationByEmail || currentPopupType == PopupType.TrialActivationDirectly)
        {
            if (!viewmodel.IsActivated)
                Environment.Exit(0);
            Close();
            return;
        }
        // Trial mode exits when not activated, or when activated but unregistered with an expired
        // trial.
        if (viewmodel.NagScreen)
        {
            if (!viewmodel.IsActivated)
                Environment.Exit(0);
            if (viewmodel.IsActivated && !viewmodel.IsRegistered && viewmodel.IsTrialExpired)
                Environment.Exit(0);
        }
        // Retail mode exits unless the copy is registered.
        if (!viewmodel.NagScreen && !viewmodel.IsRegistered)
            Environment.Exit(0);
        // Even a registered copy exits when renewal is due or the licence has expired.
        if (viewmodel.IsRegistered)
        {
            if (viewmodel.IsRenewalNeeded || viewmodel.IsLicenseExpired || viewmodel.IsLicenseExpired)
                Environment.Exit(0);
        }
        // Reached only when no check above ended the process.
        Close();
    }

    /// <summary>
    /// Runs once per second; a null AutoCloseMins turns the timer off at the first tick and leaves
    /// the last title in place. With 5 minutes, a tick 301 seconds after startTime sees -1 second
    /// and closes the form.
    /// </summary>
    private void Timer1_Tick(object sender, EventArgs e)
    {
        if (!viewmodel.Settings.AutoCloseMins.HasValue)
        {
            timer1.Enabled = false;
            return;
        }
        var timeLeft = startTime.AddMinutes(viewmodel.Settings.AutoCloseMins.Value) - DateTime.Now;
        if (timeLeft.TotalSeconds < 0)
        {
            timer1.Enabled = false;
            Close();
        }
        SetTitle();
    }

    /// <summary>
    /// The order is element rewrite, then code paste, then the script call, and each step returns
    /// early when the document is null.
    /// </summary>
    private void WebBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
        var browser = (WebBrowser)sender;
        ConfigurePageForPaywall(browser);
        DispatchPageEvents(browser);
        ConfigurePageScripts(browser);
    }

    private void WebBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
        var uri = e.Url.ToString();
        var browser = (WebBrowser)sender;
        var eventId = EventIdFromUri(uri);
        if (eventId == EventId.None)
            return;
        if (DoWorkForEvent(browser, eventId, uri))
        {
            e.Cancel = true;
            return;
        }
        // Shown when DoWorkForEvent returns false, after any error dialog it has already shown.
        MessageBox.Show(eventId.ToString());
        e.Cancel = true;
    }

    /// <summary>
    /// Applies HowToClose again however the form was closed, so under CloseSoftware an unlicensed
    /// state ends the process even when the window's own close box was used.
    /// </summary>
    private void PopupForm_FormClosed(object sender, FormClosedEventArgs e)
    {
        CloseWindow();
    }

    /// <summary>
    /// startTime is set before the first navigation so the first title countdown starts from the
    /// full period; the timer runs only when UseAutoClose is true, and null counts as false.
    /// </summary>
    private void PopupForm_Load(object sender, EventArgs e)
    {
        startTime = DateTime.Now;
        WindowHelper.ActivateWindow(Handle);
        NavigateToCurrentPage();
        timer1.Enabled = viewmodel.Settings.UseAutoClose ?? false;
    }

    /// <summary>
    /// components is non-null after InitializeComponent, and disposing it also disposes timer1.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds a browser that fills the form, with drops and scrollbars off, and a 1000 ms timer
    /// owned by components, then wires the browser, timer, load and close events to the handlers
    /// above.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.webBrowser1 = new System.Windows.Forms.WebBrowser();
        this.timer1 = new System.Windows.Forms.Timer(this.components);
        this.SuspendLayout();
        // 
        // webBrowser1
        // 
        this.webBrowser1.AllowWebBrowserDrop = false;
        this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.webBrowser1.Location = new System.Drawing.Point(0, 0);
        this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
        this.webBrowser1.Name = TextLookup.nq(-2129197420);
        this.webBrowser1.ScrollBarsEnabled = false;
        this.webBrowser1.Size = new System.Drawing.Size(284, 262);
        this.webBrowser1.TabIndex = 0;
        this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.WebBrowser1_DocumentCompleted);
        this.webBrowser1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.WebBrowser1_Navigating);
        // 
        // timer1
        // 
        this.timer1.Interval = 1000;
        this.timer1.Tick += new System.EventHandler(this.Timer1_Tick);
        // 
        // PopupForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(284, 262);
        this.Controls.Add(this.webBrowser1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.Name = TextLookup.nq(-2129197435);
        this.Text = TextLookup.nq(-2129197323);
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PopupForm_FormClosed);
        this.Load += new System.EventHandler(this.PopupForm_Load);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Thin wrappers over HtmlDocument.InvokeScript; each one passes its values in the order the
    /// page's function takes them.
    /// </summary>
    private static class PopupScripts
    {
        public static void InvokeSetDaysRemaining(HtmlDocument document, int daysRemaining)
        {
            document.InvokeScript("CreateWordImage", new object[] { daysRemaining });
        }

        public static void InvokeSetTrialOptions(HtmlDocument document, bool isActivated, bool isRegistered,
            bool isLicenseExpired, bool isRenewalNeeded, int minutesLeft, bool isLaunchLimited, int launchesLeft)
        {
            document.InvokeScript("CreateActivateRegisterGrid",
                new object[] { isActivated, isRegistered, isLicenseExpired, isRenewalNeeded, minutesLeft, isLaunchLimited, launchesLeft });
        }

        public static void InvokeSetRetailOptions(HtmlDocument document, bool isLicenseExpired, bool isRenewalNeeded)
        {
            document.InvokeScript("CreateMirrorGrid", new object[] { isLicenseExpired, isRenewalNeeded });
        }

        public static void InvokeResetRenewal(HtmlDocument document)
        {
            document.InvokeScript("CreateLicenseRenewalGrid");
        }
    }

    /// <summary>
    /// Compiled once and shared by all instances; all three patterns ignore case.
    /// </summary>
    private static class PatternRegexes
    {
        public static readonly Regex EventIdPattern =
            new Regex(TextLookup.nq(-2129198348),
                RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        public static readonly Regex LanguagePattern =
            new Regex(TextLookup.nq(-2129198367),
                RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Matches a CreateWordImage call with one integer argument and optional spaces, such as
        /// "createwordimage( 12 )"; group 1 holds the digits.
        /// </summary>
        public static readonly Regex TokenPattern =
            new Regex(@"CreateWordImage\s*\(\s*(\d+)\s*\)",
                RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    }

    /// <summary>
    /// Holds the source and matched text fixed for its lifetime: both are set only through private
    /// setters called from the constructor.
    /// </summary>
    private sealed class ReplacementRule
    {
        private ReplacementSource source;
        private string matchedText;

        public ReplacementRule(ReplacementSource source, string matchedText)
        {
            SetSource(source);
            SetMatchedText(matchedText);
        }

        public ReplacementSource GetSource()
        {
            return source;
        }

        private void SetSource(ReplacementSource value)
        {
            source = value;
        }

        public string GetMatchedText()
        {
            return matchedText;
        }

        private void SetMatchedText(string value)
        {
            matchedText = value;
        }
    }

    private enum EventId
    {
        None,
        ID_PURCHASE_LICENSE_CODE,
        ID_ACTIVATE_SOFTWARE,
        ID_SAVE_ACTIVATION_CERTIFICATE,
        ID_BROWSE_ACTIVATION_CERTIFICATE,
        ID_ACTIVATE_SOFTWARE_BY_CERTIFICATE,
        ID_REGISTER_SOFTWARE,
        ID_SAVE_REGISTRATION_CERTIFICATE,
        ID_BROWSE_REGISTRATION_CERTIFICATE,
        ID_REGISTER_SOFTWARE_BY_CERTIFICATE,
        ID_RENEW_LICENSE,
        ID_SAVE_RENEWAL_CERTIFICATE,
        ID_BROWSE_RENEWAL_CERTIFICATE,
        ID_RENEW_LICENSE_BY_CERTIFICATE,
        ID_CLOSE_WINDOW,
        ID_OPEN_SUPPORT,
        ID_OPEN_PRIVACY_POLICY,
        ID_OPEN_RESTORE_LICENSE,
        ID_PASTE_LICENSE_CODE,
        ID_PASTE_RENEWAL_CODE,
        ID_PURCHASE_RENEWAL_CODE,
        ID_GOTO_ACTIVATE_BY_EMAIL,
        ID_GOTO_ACTIVATE_DIRECTLY,
        ID_GOTO_REGISTER_BY_EMAIL,
        ID_GOTO_RENEW_DIRECTLY,
        ID_GOTO_REGISTER_DIRECTLY,
        ID_GOTO_RENEW_BY_EMAIL,
        ID_CHANGE_LANGUAGE,
        ID_OPEN_MELRERIX_SITE,
        ID_SUBSCRIBE_FOR_NEWS,
        ID_OPEN_PROXY_SETTINGS
    }
}
