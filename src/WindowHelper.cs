using System;
using System.Windows.Forms;

/// <summary>
/// Window handling through WinForms, without native calls.
/// </summary>
internal static class WindowHelper
{
    /// <summary>
    /// Does nothing when the handle is not a form of this process.
    /// </summary>
    public static void ActivateWindow(IntPtr handle)
    {
        Form form = Control.FromHandle(handle) as Form;
        if (form != null)
        {
            form.BringToFront();
            form.Activate();
        }
    }
}
