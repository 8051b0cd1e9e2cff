using WeldaLio.Bo.PluginsXml;
using WeldaLio.Forms;

/// <summary>
/// Shows the popup's messages in a modal box titled with the software name. Neither method ends the
/// process: the caller goes on, and the popup's close behavior decides what happens to it.
/// </summary>
internal sealed class ErrorDialog
{
    private readonly string _title;
    private readonly bool _closeButton;

    public ErrorDialog(string title, PopupCloseBehavior closeBehavior, bool closeButton)
    {
        _title = title;
        _closeButton = closeButton;
    }

    public void Show(string message)
    {
        using (FormMessageBox messageBox = new FormMessageBox(message, _title, _closeButton))
        {
            messageBox.ShowDialog();
        }
    }

    public void ShowErrorReportAndQuit(string message)
    {
        Show(message);
    }
}
