/*
 * Maps a popup type to its page file, its window client size and its title text. The page path
 * joins the pages folder, the current language and the type's name. ChangeLanguage therefore
 * affects every later GetStartUri and CheckPageExists call; the language starts as "en".
 */
using System;
using System.Drawing;
using System.IO;
using WeldaLio.Constants;

/// <summary>
/// The page, window size and title of each popup type. Pages lie in &lt;pagesFolder&gt;/&lt;language&gt;.
/// </summary>
internal sealed class PopupPresenter
{
    private readonly string _pagesFolder;
    private string _language = "en";

    public PopupPresenter(string pagesFolder)
    {
        _pagesFolder = pagesFolder;
    }

    public Uri GetStartUri(PopupType type)
    {
        // A relative pages folder resolves against the process's current directory. For example,
        // folder Pages, language en and type TrialActivationDirectly give a file URI for the full
        // path of Pages/en/TrialActivationDirectly.htm.
        return new Uri(Path.GetFullPath(Path.Combine(_pagesFolder, _language, type + ".htm")));
    }

    public bool CheckPageExists(PopupType type)
    {
        // Tests the local path of the same URI, which is exactly the file the popup would load.
        return File.Exists(GetStartUri(type).LocalPath);
    }

    /// <summary>
    /// Keeps the current language when the given one has no pages folder.
    /// </summary>
    public void ChangeLanguage(string language)
    {
        if (!string.IsNullOrEmpty(language) && Directory.Exists(Path.Combine(_pagesFolder, language)))
        {
            _language = language;
        }
    }

    public Size GetClientSize(PopupType type)
    {
        // Activation types are 400 high, renewal types 420 and every other type 440; the width is
        // 600 for all of them.
        switch (type)
        {
            case PopupType.TrialActivationDirectly:
            case PopupType.TrialActivationByEmail:
                return new Size(600, 400);
            case PopupType.LicenseRenewalDirectly:
            case PopupType.LicenseRenewalByEmail:
                return new Size(600, 420);
            default:
                return new Size(600, 440);
        }
    }

    public static string GetWindowText(PopupType type)
    {
        switch (type)
        {
            case PopupType.TrialActivationDirectly:
                return "Activate the trial";
            case PopupType.TrialActivationByEmail:
                return "Activate the trial by e-mail";
            case PopupType.TrialRegistrationByEmail:
            case PopupType.RetailRegistrationByEmail:
                return "Register by e-mail";
            case PopupType.LicenseRenewalDirectly:
                return "Renew the license";
            case PopupType.LicenseRenewalByEmail:
                return "Renew the license by e-mail";
            // TrialRegistrationDirectly and RetailRegistrationDirectly both take this title.
            default:
                return "Register";
        }
    }
}
