using System.Drawing;
using System.Windows.Forms;

namespace WeldaLio.Forms
{
    /// <summary>
    /// A message with an OK button, centered on the screen. Without the close button the title bar
    /// offers no way to close it but OK.
    /// </summary>
    internal sealed class FormMessageBox : Form
    {
        public FormMessageBox(string message, string title, bool closeButton)
        {
            Text = title;
            ControlBox = closeButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Button okButton = new Button() { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(new Label() { Text = message, AutoSize = true, MaximumSize = new Size(400, 0), Padding = new Padding(12), Dock = DockStyle.Top });
            Controls.Add(okButton);
            AcceptButton = okButton;
        }
    }
}
