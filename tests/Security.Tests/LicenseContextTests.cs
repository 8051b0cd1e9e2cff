/*
 * Exercises LicenseContext, the popup's view model, against a LicenseServerProcess that refuses
 * every request. The tests check result codes, which request type names reach the server, and that
 * nothing is stored after a refusal. Every test instance owns its own server process, a
 * DialogCloser that records dialog titles and a fresh temporary folder, all released in Dispose.
 * Certificate tests write request files locally and open them again with PostDataEnvelope, and the
 * proxy test routes one request through a TCP listener built in the test.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.PluginsXml;
using WeldaLio.Constants;
using WeldaLio.Forms;
using WeldaLio.Services.Encryption;
using Xunit;

// The popup's view model against the license server's stand-in, which refuses every request.
public sealed class LicenseContextTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test starts its own server on a fresh
    /// port.
    /// </summary>
    private readonly LicenseServerProcess server = new LicenseServerProcess();
    private readonly TestSupport.DialogCloser dialogs = new TestSupport.DialogCloser();
    /// <summary>
    /// A GUID-named temp folder unique to this test; Dispose deletes it with all its contents.
    /// </summary>
    private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    public void Dispose()
    {
        dialogs.Dispose();
        server.Dispose();
        Directory.Delete(folder, true);
    }

    private LicenseContext NewContext(string serverUrl)
    {
        // A SemiOnline scheme pointed at the given server URL, with default popup settings.
        return new LicenseContext(TestSupport.NewOptions(ProtectionScheme.SemiOnline, serverUrl), new PopupWindowSettings());
    }

    [Fact]
    public void ANewProductIsNeitherActivatedNorRegistered()
    {
        var context = NewContext(server.Url);

        Assert.False(context.IsActivated);
        Assert.False(context.IsRegistered);
        Assert.False(context.IsTrialExpired);
        Assert.Equal(string.Empty, context.RegistrationCode);
        Assert.Equal(0, context.DaysRemaining);
        Assert.Equal(0, context.GetTrialTimeLeft(Dimension.Minutes));
    }

    [Fact]
    public void RefusedActivationStoresNothing()
    {
        var options = TestSupport.NewOptions(ProtectionScheme.SemiOnline, server.Url);
        var context = new LicenseContext(options, new PopupWindowSettings());

        // The refusal maps to CannotActivate, and the server logs the request type name it read as
        // the first post field.
        Assert.Equal(ClientActivationResponseCode.CannotActivate, context.DoActivation());
        Assert.Equal(new[] { "refused Activation" }, server.WaitForLines(1));
        Assert.False(context.IsActivated);
        // A second context built from the same options also reads as not activated, so the refused
        // activation left nothing on disk.
        Assert.False(new LicenseContext(options, new PopupWindowSettings()).IsActivated);
    }

    [Fact]
    public void RegistrationAndRenewalAreCheckedThenRefused()
    {
        var context = NewContext(server.Url);

        // A malformed license code is rejected locally, which is why the server log is still empty
        // on the next line.
        Assert.Equal(ClientRegistrationResponseCode.WrongLicenseCode, context.DoRegistration("no"));
        Assert.Empty(server.Lines());
        // A well-formed code does reach the server and is refused there.
        Assert.Equal(ClientRegistrationResponseCode.CannotRegister, context.DoRegistration("ORDER-12345"));
        Assert.Equal(ClientRenewalResponseCode.CannotRenew, context.DoRenewal("RENEW-12345", "ORDER-12345"));
        Assert.Equal(new[] { "refused Registration", "refused Renewal" }, server.WaitForLines(2));
        Assert.False(context.IsRegistered);
        // The three failed calls raised three dialogs between them, including the one rejected
        // locally.
        Assert.Equal(3, dialogs.Titles.Count);
    }

    [Fact]
    public void SubscriptionIsRefused()
    {
        Assert.Equal(ClientSubscribeResult.Failed, NewContext(server.Url).SubscribeToNews("me@127.0.0.1"));
        Assert.Equal(new[] { "refused SubscribeToNews" }, server.WaitForLines(1));
    }

    [Fact]
    public void CertificatesHoldTheRequestAndARequestIsNoAnswer()
    {
        var context = NewContext(server.Url);
        var activation = Path.Combine(folder, "a.zip");
        var registration = Path.Combine(folder, "r.zip");
        var renewal = Path.Combine(folder, "n.zip");
        var missing = Path.Combine(folder, "missing.zip");

        // Saving certificates is done offline: each file is written locally and the server sees no
        // request, as the last assert checks.
        Assert.Equal(ClientActivationRequestResponseCode.Success, context.SaveActivationCertificate(activation));
        Assert.Equal(ClientRegistrationRequestResponseCode.Success, context.SaveRegistrationCertificate(registration, "ORDER-12345"));
        Assert.Equal(ClientRenewalRequestResponseCode.Success, context.SaveRenewalCertificate(renewal, "RENEW-12345", "ORDER-12345"));
        // Each zip must hold a single entry whose bytes open as an envelope of the matching
        // request type.
        AssertHoldsRequest(activation, RequestType.Activation);
        AssertHoldsRequest(registration, RequestType.Registration);
        AssertHoldsRequest(renewal, RequestType.Renewal);

        // A file that holds a request rather than a server answer fails just like a missing file,
        // and neither changes the activation state.
        Assert.Equal(ClientActivationRequestResponseCode.CannotApplyFile, context.DoActivationByCertificateFile(activation));
        Assert.Equal(ClientActivationRequestResponseCode.CannotApplyFile, context.DoActivationByCertificateFile(missing));
        Assert.Equal(ClientRegistrationRequestResponseCode.CannotApplyFile, context.DoRegistrationByCertificateFile(registration));
        Assert.Equal(ClientRegistrationRequestResponseCode.CannotApplyFile, context.DoRegistrationByCertificateFile(missing));
        Assert.Equal(ClientRenewalRequestResponseCode.CannotApplyFile, context.DoRenewalByCertificateFile(renewal));
        Assert.Equal(ClientRenewalRequestResponseCode.CannotApplyFile, context.DoRenewalByCertificateFile(missing));
        Assert.False(context.IsActivated);
        Assert.Empty(server.Lines());
    }

    private static void AssertHoldsRequest(string file, RequestType requestType)
    {
        using (var archive = ZipFile.OpenRead(file))
        using (var buffer = new MemoryStream())
        {
            // Single throws when the archive has no entry or more than one, which fails the test.
            archive.Entries.Single().Open().CopyTo(buffer);
            byte[] key, content;
            // Only success matters here; the extracted key and content are not inspected.
            Assert.True(PostDataEnvelope.ExtractDataFromRequestPostData(requestType, buffer.ToArray(), out key, out content));
        }
    }

    [Fact]
    public void TheProxyFromTheDialogCarriesTheNextRequest()
    {
        // A proxy is passed over for loopback addresses, so the server list names a host that only
        // the proxy sees: a listener here that notes the request line and refuses.
        var context = NewContext("http://license.invalid/");
        // Cancel must hand back this exact instance, so it serves as the reference for
        // Assert.Same.
        var old = new ProxySettings() { Address = "http://127.0.0.1:2/" };
        // Port 0 makes the OS pick a free port, read back below from LocalEndpoint.
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        string requestLine = null;
        // Serves one connection: records its first line, then answers 403 so the client's request
        // fails at once.
        var proxyThread = new Thread(() =>
        {
            using (var client = proxy.AcceptTcpClient())
            {
                requestLine = new StreamReader(client.GetStream()).ReadLine();
                var answer = Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                client.GetStream().Write(answer, 0, answer.Length);
            }
        });
        proxyThread.Start();
        var address = "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port + "/";

        // Cancel returns the old instance; OK returns the dialog's new settings, which the context
        // then uses for its next request.
        Assert.Same(old, EditProxy(old, "cancel", address));
        context.ProxySettings = EditProxy(old, "ok", address);
        Assert.Equal(ClientSubscribeResult.Failed, context.SubscribeToNews("me@127.0.0.1"));
        // The timeout keeps the test from hanging if no request arrives; requestLine would then
        // stay null and the assert fails.
        proxyThread.Join(10000);
        // An absolute URL in the request line is the HTTP form sent to a proxy, so the request
        // went through the listener and not to the unreachable host.
        Assert.Equal("POST http://license.invalid/license HTTP/1.1", requestLine);
        proxy.Stop();
    }

    /// <summary>
    /// Types the address into the dialog and leaves it with the button; the result is taken as the
    /// popup takes it.
    /// </summary>
    private static ProxySettings EditProxy(ProxySettings proxy, string button, string address)
    {
        using (var form = new FormProxySettings(proxy))
        {
            // Idle fires once the dialog's message loop is running, so the form is shown before
            // the address is typed and the named button clicked.
            EventHandler edit = (sender, e) =>
            {
                // Find searches nested controls too; indexing [0] throws if no control has that
                // name.
                form.Controls.Find("address", true)[0].Text = address;
                ((Button)form.Controls.Find(button, true)[0]).PerformClick();
            };
            Application.Idle += edit;
            var result = form.ShowDialog();
            // Detached after ShowDialog returns, so later idle events leave other forms alone.
            Application.Idle -= edit;
            return result == DialogResult.OK ? form.Proxy : proxy;
        }
    }
}
