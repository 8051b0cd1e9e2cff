/*
 * Tests PopupForm as a host opens it, built from a license context over offline test options and a
 * presenter reading the Pages folder. The tests cover client size, the countdown title, the
 * top-most flag and auto-close timing. They also check that the private close command follows the
 * close behavior, and that PopupPresenter falls back to English and detects missing pages. Each
 * form is shown and disposed inside a using block.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.PluginsXml;
using WeldaLio.Constants;
using Xunit;

// The popup as a host opens it. Mono's WebBrowser renders nothing here, so no page command fires.
public sealed class PopupFormTests
{
    /// <summary>
    /// Folder beside the test binaries that every presenter here reads its start pages from.
    /// </summary>
    private static readonly string Pages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pages");

    private static PopupForm NewForm(PopupWindowSettings settings, PopupType popupType)
    {
        var context = new LicenseContext(TestSupport.NewOptions(ProtectionScheme.Offline, "http://127.0.0.1:1/"), settings);
        return new PopupForm(context, new PopupPresenter(Pages), popupType);
    }

    [Fact]
    public void OpensAtThePageSizeWithTitleCountdownAndTopMost()
    {
        var presenter = new PopupPresenter(Pages);
        var settings = new PopupWindowSettings() { UseTopMostFlag = true, UseAutoClose = true, AutoCloseMins = 5 };
        using (var form = NewForm(settings, PopupType.LicenseRenewalByEmail))
        {
            form.Show();
            Assert.Equal(presenter.GetClientSize(PopupType.LicenseRenewalByEmail), form.ClientSize);
            // The title is the window text plus the remaining time as mm:ss; with AutoCloseMins 5
            // it reads 05:00, or 04:59 once a tick has passed, hence 0[45].
            Assert.Matches("^" + Regex.Escape(PopupPresenter.GetWindowText(PopupType.LicenseRenewalByEmail)) + @" \(0[45]:\d\d\)$", form.Text);
            Assert.True(form.TopMost);
            Assert.True(File.Exists(presenter.GetStartUri(PopupType.LicenseRenewalByEmail).LocalPath));
        }
    }

    [Fact]
    public void ClosesItselfOnTheFirstTickWhenNoMinutesAreLeft()
    {
        var settings = new PopupWindowSettings() { UseAutoClose = true, AutoCloseMins = 0 };
        using (var form = NewForm(settings, PopupType.TrialRegistrationDirectly))
        {
            form.Show();
            // Pumps messages for up to 50 rounds of 100 ms, about five seconds, so the timer tick
            // can run; the loop stops as soon as the form hides.
            for (int i = 0; i < 50 && form.Visible; i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Assert.False(form.Visible);
        }
    }

    [Theory]
    [InlineData(PopupCloseBehavior.CloseWindow, false)]
    [InlineData(PopupCloseBehavior.KeepWindowOpen, true)]
    public void TheCloseCommandFollowsTheCloseBehavior(PopupCloseBehavior closeBehavior, bool staysOpen)
    {
        using (var form = NewForm(new PopupWindowSettings() { HowToClose = closeBehavior }, PopupType.TrialActivationDirectly))
        {
            form.Show();
            // CloseWindow is non-public, so reflection calls it in place of the page command the
            // browser cannot fire here.
            typeof(PopupForm).GetMethod("CloseWindow", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
            Assert.Equal(staysOpen, form.Visible);
        }
    }

    [Fact]
    public void PresenterKeepsEnglishWithoutPagesForALanguageAndSeesMissingPages()
    {
        var presenter = new PopupPresenter(Pages);
        presenter.ChangeLanguage("xx");
        // "xx" has no pages, so the start URI keeps the en folder.
        Assert.Contains("/en/", presenter.GetStartUri(PopupType.TrialActivationDirectly).AbsolutePath);
        Assert.True(presenter.CheckPageExists(PopupType.TrialActivationDirectly));
        // The temp folder holds no page for this popup, so the check reports false.
        Assert.False(new PopupPresenter(Path.GetTempPath()).CheckPageExists(PopupType.TrialActivationDirectly));
    }
}
