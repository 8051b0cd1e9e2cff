/*
 * Drives the registration, renewal, unbind and server-list services directly against a
 * LicenseServerProcess that refuses everything, while a DialogCloser records dialog titles. The
 * tests check that bad codes are reported before any request is sent, that a refused request
 * leaves the local registration and server-list stores empty or unchanged, and which request type
 * names reach the server log.
 */
using System;
using System.Linq;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Local;
using WeldaLio.Constants;
using WeldaLio.Services.Encryption;
using Xunit;

// The online jobs against the license server's stand-in, which refuses every request.
public sealed class OnlineServiceTests : IDisposable
{
    private readonly LicenseServerProcess server = new LicenseServerProcess();
    private readonly TestSupport.DialogCloser dialogs = new TestSupport.DialogCloser();

    public void Dispose()
    {
        dialogs.Dispose();
        server.Dispose();
    }

    private LicenseRegistrationService NewService()
    {
        // The first argument comes back as the dialog title, as the Titles assert below shows.
        return new LicenseRegistrationService("Sample", WeldaLio.Bo.PluginsXml.PopupCloseBehavior.CloseWindow, true);
    }

    [Fact]
    public void MalformedCodeIsReportedWithoutARequest()
    {
        var options = TestSupport.NewOptions(ProtectionScheme.SemiOnline, server.Url);
        TestSupport.StoreServerList(options);
        LocalRegistration registration;

        // "12-3" is malformed: the service answers WrongLicenseCode and shows one dialog without
        // contacting the server.
        Assert.Equal(ClientRegistrationResponseCode.WrongLicenseCode, NewService().Register(options, null, "12-3", out registration));
        Assert.Equal(new[] { "Sample" }, dialogs.Titles);
        Assert.Empty(server.Lines());
    }

    [Fact]
    public void WellFormedCodeIsRefusedByTheServer()
    {
        var options = TestSupport.NewOptions(ProtectionScheme.SemiOnline, server.Url);
        TestSupport.StoreServerList(options);
        LocalRegistration registration;

        // A well-formed code reaches the server, and after the refusal the out registration is
        // null.
        Assert.Equal(ClientRegistrationResponseCode.CannotRegister, NewService().Register(options, null, "ORDER-1234-5678", out registration));
        Assert.Null(registration);
        Assert.Equal(new[] { "refused Registration" }, server.WaitForLines(1));
    }

    [Fact]
    public void RenewalReportsABadRenewalCodeBeforeABadLicenseCode()
    {
        var options = TestSupport.NewOptions(ProtectionScheme.SemiOnline, server.Url);
        var registration = new LocalRegistration();

        // With both codes bad, the renewal code is reported first.
        Assert.Equal(ClientRenewalResponseCode.WrongRenewalCode, NewService().Renew(options, null, "bad", "bad", registration));
        // The third argument is the license code and the fourth the renewal code; with a good
        // renewal code, the bad license code is reported.
        Assert.Equal(ClientRenewalResponseCode.WrongLicenseCode, NewService().Renew(options, null, "bad", "RENEW12345", registration));
        Assert.Empty(server.Lines());
    }

    [Fact]
    public void RefusedRenewalLeavesTheRegistrationAsItWas()
    {
        var options = TestSupport.NewOptions(ProtectionScheme.ControlUpdate, server.Url);
        TestSupport.StoreServerList(options);
        var licenseInfo = new LicenseInfo();
        var registration = new LocalRegistration() { LicenseInfo = licenseInfo };

        Assert.Equal(ClientRenewalResponseCode.CannotRenew, NewService().Renew(options, null, "ORDER12345", "RENEW12345", registration));
        // Same instance, and RenewalPublicIds still null: the refusal changed nothing in memory.
        Assert.Same(licenseInfo, registration.LicenseInfo);
        Assert.Null(registration.RenewalPublicIds);
        LocalRegistration stored;
        // Nor was anything written to the registration store under the options' AES key.
        Assert.False(new LocalRegistrationStore(options.PlatformType, options.Version)
            .Load(PluginsXmlMapper.ToCoreSymmetricKey(options.AesEncryptionKey), out stored));
        Assert.Equal(new[] { "refused Renewal" }, server.WaitForLines(1));
    }

    [Fact]
    public void UnbindingIsLocalOfflineAndRefusedOnline()
    {
        var offline = TestSupport.NewOptions(ProtectionScheme.Offline, server.Url);
        var online = TestSupport.NewOptions(ProtectionScheme.ControlUpdate, server.Url);
        TestSupport.StoreServerList(online);

        // Offline scheme: unbinding is answered locally with a single Ok result and no request.
        var result = new HardwareUnbindService(offline, null).UnbindMany("CODE", new PlatformBindings[0]);
        Assert.Equal(LocalUnbindHardwareResponseCode.Ok, result.UnbindResults.Single().ResponseCode);
        // Online, an empty license code gives null before any request, as the empty log on the
        // next line shows.
        Assert.Null(new HardwareUnbindService(online, null).UnbindMany("", new PlatformBindings[0]));
        Assert.Empty(server.Lines());
        // A non-empty code reaches the server, and the refusal also gives null.
        Assert.Null(new HardwareUnbindService(online, null).UnbindMany("CODE", new PlatformBindings[0]));
        Assert.Equal(new[] { "refused UnbindManyHardware" }, server.WaitForLines(1));
    }

    [Fact]
    public void FetchingTheServerListPassesADeadServerAndStoresNothingWhenRefused()
    {
        var options = TestSupport.NewOptions(ProtectionScheme.SemiOnline, server.Url);
        RsaPublicKey serverKey;
        // The server's public key comes from the CSP blob in the options, and ImportKey must
        // accept it.
        Assert.True(RsaService.ImportKey(options.RsaPublicKeyBlob, out serverKey));
        var key = PluginsXmlMapper.ToCoreSymmetricKey(options.AesEncryptionKey);

        // Nothing listens on port 1, so the client moves on to the second URL, which receives the
        // only request.
        Assert.False(new RemoteServicesClient(options.PlatformType, null).FetchRemoteServices(
            new[] { "http://127.0.0.1:1/", server.Url }, serverKey, key, options.Version));
        Assert.Equal(new[] { "refused GetRemoteServices" }, server.WaitForLines(1));
        RemoteServices stored;
        // The refusal leaves nothing in the local server-list store.
        Assert.False(new RemoteServicesService(options.PlatformType, options.Version).LoadFromLocalRegistration(key, out stored));
    }
}
