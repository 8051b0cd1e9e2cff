using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using WeldaLio.Bo;
using WeldaLio.Bo.PluginsXml;
using WeldaLio.Forms;

// Options of a new product whose server list names the given address, and the closing of the
// message boxes that the code under test shows.
internal static class TestSupport
{
    public static ProjectOptionsManualProtection NewOptions(ProtectionScheme scheme, string serverUrl)
    {
        using (Aes aes = Aes.Create())
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
        {
            return new ProjectOptionsManualProtection()
            {
                ProtectionScheme = scheme,
                PlatformType = PlatformType.WindowsDesktop,
                Version = Guid.NewGuid(),
                AesEncryptionKey = new SymmetricKey() { Key = aes.Key, Vector = aes.IV },
                RsaPublicKeyBlob = rsa.ExportCspBlob(false),
                RemoteServices = new RemoteServices()
                {
                    LicenseServers = new[] { new LicenseServer() { Host = serverUrl, Version = 1 } },
                    LicenseServices = new[] { new LicenseService() { RelativeUrl = "license", Version = 1 } }
                },
                SoftwareName = "Sample"
            };
        }
    }

    /// <summary>
    /// Stores the options' server list, as the license context does when none is stored.
    /// </summary>
    public static void StoreServerList(ProjectOptionsManualProtection options)
    {
        new RemoteServicesService(options.PlatformType, options.Version).SaveToLocalRegistration(
            PluginsXmlMapper.ToCoreSymmetricKey(options.AesEncryptionKey), PluginsXmlMapper.ToCoreRemoteServices(options.RemoteServices));
    }

    /// <summary>
    /// Closes every FormMessageBox as soon as it shows and records its title, until disposed.
    /// </summary>
    public sealed class DialogCloser : IDisposable
    {
        public readonly List<string> Titles = new List<string>();
        public event Action<string> Closed;

        public DialogCloser()
        {
            Application.Idle += OnIdle;
        }

        private void OnIdle(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!(form is FormMessageBox)) continue;
                Titles.Add(form.Text);
                Closed?.Invoke(form.Text);
                form.Close();
            }
        }

        public void Dispose()
        {
            Application.Idle -= OnIdle;
        }
    }
}
