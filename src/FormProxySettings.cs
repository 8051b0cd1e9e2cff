using System.Windows.Forms;
using WeldaLio.Bo.Core;

namespace WeldaLio.Forms
{
    /// <summary>
    /// Edits the proxy's address, user name and password. Proxy is read from the boxes.
    /// </summary>
    internal sealed class FormProxySettings : Form
    {
        private readonly TextBox _address = new TextBox() { Name = "address", Width = 240 };
        private readonly TextBox _userName = new TextBox() { Name = "userName", Width = 240 };
        private readonly TextBox _password = new TextBox() { Name = "password", Width = 240, UseSystemPasswordChar = true };

        public FormProxySettings(ProxySettings proxySettings)
        {
            Text = "Proxy settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            if (proxySettings != null)
            {
                _address.Text = proxySettings.Address;
                _userName.Text = proxySettings.UserName;
                _password.Text = proxySettings.Password;
            }
            Button okButton = new Button() { Name = "ok", Text = "OK", DialogResult = DialogResult.OK };
            Button cancelButton = new Button() { Name = "cancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            TableLayoutPanel table = new TableLayoutPanel() { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            table.Controls.Add(new Label() { Text = "Address", AutoSize = true }, 0, 0);
            table.Controls.Add(_address, 1, 0);
            table.Controls.Add(new Label() { Text = "User name", AutoSize = true }, 0, 1);
            table.Controls.Add(_userName, 1, 1);
            table.Controls.Add(new Label() { Text = "Password", AutoSize = true }, 0, 2);
            table.Controls.Add(_password, 1, 2);
            table.Controls.Add(okButton, 0, 3);
            table.Controls.Add(cancelButton, 1, 3);
            Controls.Add(table);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public ProxySettings Proxy
        {
            get { return new ProxySettings() { Address = _address.Text, UserName = _userName.Text, Password = _password.Text }; }
        }
    }
}
