using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Resources of the running application.
/// </summary>
internal static class AppResources
{
    public static Icon GetAppIcon()
    {
        return Icon.ExtractAssociatedIcon(Application.ExecutablePath);
    }
}
