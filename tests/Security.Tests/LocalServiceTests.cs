/*
 * Unit tests for the client jobs that need no server: hardware fingerprints for each platform
 * type, the encrypted local stores, the activation counter, file reading, browser launching
 * through an environment log file or the .htm registry class, mapping of plugin XML settings, and
 * the CRC, struct marshaling, post envelope and code format helpers. Tests use fresh GUID-named
 * products and temp files, so they share no stored state.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Local;
using WeldaLio.Services;
using WeldaLio.Services.Encryption;
using Xunit;
using PluginSettings = WeldaLio.Bo.PluginsXml;

// The jobs that need no server: fingerprint, stores, browser launch, mapping and the byte helpers.
public sealed class LocalServiceTests
{
    /// <summary>
    /// Each row gives the binding keys expected for that platform type, in order and separated by
    /// spaces.
    /// </summary>
    [Theory]
    [InlineData(PlatformType.WindowsDesktop, "m o os pn stt a")]
    [InlineData(PlatformType.WindowsUser, "m o os pn pm a")]
    [InlineData(PlatformType.WindowsU3, "v p e h")]
    public void FingerprintListsItsKeysAndIsStable(PlatformType platformType, string keys)
    {
        // Fixed U3 device values, set before any row builds its bindings.
        Environment.SetEnvironmentVariable("U3_DEVICE_SERIAL", "0123");
        Environment.SetEnvironmentVariable("U3_DEVICE_PATH", "E:\\");
        var provider = new PlatformBindingsProvider();

        var first = provider.GetPlatformBindings(platformType);
        Assert.Equal(keys, string.Join(" ", first.BindingCodes.Select(code => code.Key)));
        // Each Sha2Code is 64 uppercase hex digits, the length of a SHA-256 digest written as hex.
        Assert.All(first.BindingCodes, code => Assert.Matches("^[0-9A-F]{64}$", code.Sha2Code));
        // A second call must give an equal value, so the fingerprint is stable and
        // PlatformBindings compares by value.
        Assert.Equal(first, provider.GetPlatformBindings(platformType));
        // An undefined platform type gives null rather than an exception.
        Assert.Null(provider.GetPlatformBindings((PlatformType)99));
    }

    [Fact]
    public void BindingsEqualityIgnoresDisplayCodesOnly()
    {
        Func<string, string, PlatformBindings> bindings = (hash, name) => new PlatformBindings()
        {
            BindingCodes = new[] { new BindingCode() { Key = "m", Sha2Code = hash } },
            DisplayCodes = new[] { new DisplayCode() { Key = "n", Code = name } }
        };
        // Only the DisplayCodes differ, yet the two compare equal: equality rests on the binding
        // codes.
        Assert.Equal(bindings("A", "one"), bindings("A", "two"));
        Assert.NotEqual(bindings("A", "one"), bindings("B", "one"));
    }

    [Fact]
    public void ActivationStoreLoadsOnlyForItsBindingsAndKey()
    {
        var productGuid = Guid.NewGuid();
        var store = new LocalActivationStore(PlatformType.WindowsUser, productGuid);
        var key = new SymmetricKeyGenerator().Generate();
        var bindings = new PlatformBindingsProvider().GetPlatformBindings(PlatformType.WindowsUser);
        // Same platform type but no binding codes, so it cannot match the bindings that were
        // saved.
        var otherBindings = new PlatformBindings() { PlatformType = PlatformType.WindowsUser, BindingCodes = new BindingCode[0] };
        LocalActivation loaded;

        Assert.True(store.Save(key, new LocalActivation() { CurrentBindings = bindings, LaunchLimit = 3 }));
        // A second store instance for the same product reads what the first saved, so the data
        // lives outside the instance.
        Assert.True(new LocalActivationStore(PlatformType.WindowsUser, productGuid).Load(key, bindings, out loaded));
        Assert.Equal(3, loaded.LaunchLimit);
        // Load refuses a record whose saved bindings differ from the ones passed in.
        Assert.False(store.Load(key, otherBindings, out loaded));
        // A different AES key also fails, and the out value is null afterwards.
        Assert.False(store.Load(new SymmetricKeyGenerator().Generate(), bindings, out loaded));
        Assert.Null(loaded);
    }

    [Fact]
    public void ProductUpdatesStoreKeepsWhatItSaved()
    {
        var store = new LocalProductUpdatesStore(PlatformType.WindowsDesktop, Guid.NewGuid());
        var key = new SymmetricKeyGenerator().Generate();
        LocalProductUpdates loaded;

        // Fails before anything has been saved for this fresh product GUID.
        Assert.False(store.Load(key, out loaded));
        Assert.True(store.Save(key, new LocalProductUpdates() { LatestVersion = "2.1" }));
        Assert.True(store.Load(key, out loaded));
        Assert.Equal("2.1", loaded.LatestVersion);
    }

    [Fact]
    public void PopupSettingsKeepNullablesAndAMissingFileGivesNull()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        var store = new PopupSettingsStore(path);

        // A missing file gives null rather than default settings.
        Assert.Null(store.Load());
        Assert.True(store.Save(new PopupWindowSettings() { UseAutoClose = true, UseTopMostFlag = true }));
        var loaded = store.Load();
        Assert.True(loaded.UseAutoClose);
        // Nullable fields left unset come back null after the XML round trip, not as default
        // values.
        Assert.Null(loaded.AutoCloseMins);
        Assert.Null(loaded.ShowActivationType);
        File.Delete(path);
    }

    [Fact]
    public void CounterReadsANegativeValueAsZero()
    {
        var productGuid = Guid.NewGuid();
        int counter;

        // Saving -4 succeeds but reads back as 0, while 12 round-trips unchanged.
        Assert.True(ActivationCounterStore.Save(productGuid, -4));
        Assert.True(ActivationCounterStore.TryLoad(productGuid, out counter));
        Assert.Equal(0, counter);
        Assert.True(ActivationCounterStore.Save(productGuid, 12));
        Assert.True(ActivationCounterStore.TryLoad(productGuid, out counter));
        Assert.Equal(12, counter);
    }

    [Fact]
    public void FileStoreFailsOnAMissingFile()
    {
        byte[] data;
        Assert.False(FileStore.ReadFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), out data));
        // The out buffer is null after a failed read.
        Assert.Null(data);
    }

    [Fact]
    public void BrowserGetsTheQuotedUrl()
    {
        var log = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
        // The test reads the launched URL back from the file this variable names.
        Environment.SetEnvironmentVariable("IEXPLORE_LOG", log);

        Assert.False(ProcessLauncher.BrowserLauncher.OpenWithDefaultBrowser(""));
        // A URL with a space and a double quote: the space survives and the quote arrives as %22.
        Assert.True(ProcessLauncher.BrowserLauncher.OpenWithDefaultBrowser("http://127.0.0.1/a b\"c"));
        // Polls for up to about 5 seconds (100 × 50 ms) for the launched process to write its log.
        for (int i = 0; i < 100 && !File.Exists(log); i++) System.Threading.Thread.Sleep(50);
        Assert.Equal("http://127.0.0.1/a b%22c", File.ReadAllText(log).Trim());
    }

    [Fact]
    public void BrowserIsTheOpenCommandOfTheFileClassThatHtmNames()
    {
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        var browser = Path.Combine(folder, "browser.exe");
        var log = Path.Combine(folder, "browser.log");
        var htmClass = "securitytests." + Guid.NewGuid();
        Directory.CreateDirectory(folder);
        // A shell script named browser.exe that prints its arguments into the log; chmod makes it
        // runnable, so this test needs a host that runs shell scripts.
        File.WriteAllText(browser, "#!/bin/sh\nprintf '%s\\n' \"$*\" > " + log + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + browser).WaitForExit();
        using (var htmKey = Registry.ClassesRoot.CreateSubKey(".htm"))
        {
            // The default value of .htm names the file class, which points to a class unique to
            // this run.
            htmKey.SetValue(string.Empty, htmClass);
            try
            {
                // The class's open command is the script with the URL substituted for %1.
                using (var command = Registry.ClassesRoot.CreateSubKey(htmClass + @"\shell\open\command"))
                    command.SetValue(string.Empty, "\"" + browser + "\" \"%1\"");
                // The launcher must resolve .htm to its class and run that class's open command
                // with the URL.
                Assert.True(ProcessLauncher.BrowserLauncher.OpenWithDefaultBrowser("http://127.0.0.1/"));
                for (int i = 0; i < 100 && !File.Exists(log); i++) System.Threading.Thread.Sleep(50);
                Assert.Equal("http://127.0.0.1/", File.ReadAllText(log).Trim());
            }
            finally
            {
                // Runs even if an assertion fails, removing the .htm default value and the
                // temporary class.
                htmKey.DeleteValue(string.Empty);
                Registry.ClassesRoot.DeleteSubKeyTree(htmClass, false);
            }
        }
    }

    [Fact]
    public void MapperKeepsTheOrderOfServersAndServices()
    {
        // Both lists are given in falling version order, and the mapped lists must keep that input
        // order instead of sorting by version.
        var mapped = PluginsXmlMapper.ToCoreRemoteServices(new PluginSettings.RemoteServices()
        {
            LicenseServers = new[] { new PluginSettings.LicenseServer() { Host = "b", Version = 2 }, new PluginSettings.LicenseServer() { Host = "a", Version = 1 } },
            LicenseServices = new[] { new PluginSettings.LicenseService() { RelativeUrl = "y", Version = 2 }, new PluginSettings.LicenseService() { RelativeUrl = "x", Version = 1 } }
        });
        Assert.Equal("b2 a1", string.Join(" ", mapped.LicenseServers.Select(server => server.Host + server.Version)));
        Assert.Equal("y2 x1", string.Join(" ", mapped.LicenseServices.Select(service => service.RelativeUrl + service.Version)));
    }

    /// <summary>
    /// Pack = 1 removes padding, so the struct marshals to 4 + 1 = 5 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct Sample
    {
        public int Number;
        public byte Flag;
    }

    [Fact]
    public void CrcAndMarshalerWork()
    {
        // 0xBC is the expected CRC-8 of the nine ASCII digits 123456789.
        Assert.Equal(0xBC, Crc8Calculator.Compute(Encoding.ASCII.GetBytes("123456789")));
        var bytes = StructMarshaler.StructToBytes(new Sample() { Number = 7, Flag = 9 });
        Assert.Equal(5, bytes.Length);
        var back = (Sample)StructMarshaler.StructFromBytes(bytes, typeof(Sample));
        Assert.Equal(7, back.Number);
        Assert.Equal(9, back.Flag);
        // Four bytes are too few for the five-byte struct, so StructFromBytes returns null.
        Assert.Null(StructMarshaler.StructFromBytes(new byte[4], typeof(Sample)));
    }

    [Fact]
    public void EnvelopeRefusesAnotherTypeACutArrayAndABadChecksum()
    {
        var data = PostDataEnvelope.BuildRequestPostData(RequestType.Activation, new byte[] { 1, 2 }, new byte[] { 3 }, Guid.NewGuid());
        byte[] key, content;

        Assert.True(PostDataEnvelope.ExtractDataFromRequestPostData(RequestType.Activation, data, out key, out content));
        Assert.Equal(new byte[] { 1, 2 }, key);
        Assert.Equal(new byte[] { 3 }, content);
        // Extraction must be asked for the same request type the data was built with.
        Assert.False(PostDataEnvelope.ExtractDataFromRequestPostData(RequestType.Renewal, data, out key, out content));
        // Data cut short by one byte must fail.
        Assert.False(PostDataEnvelope.ExtractDataFromRequestPostData(RequestType.Activation, data.Take(data.Length - 1).ToArray(), out key, out content));
        // Inverting the final byte must also make extraction fail.
        data[data.Length - 1] ^= 0xFF;
        Assert.False(PostDataEnvelope.ExtractDataFromRequestPostData(RequestType.Activation, data, out key, out content));
    }

    [Fact]
    public void CodeValidationChecksLengthCharactersAndChecksum()
    {
        // A 23-character body; appending its CRC-8 as two uppercase hex digits makes a
        // 25-character code.
        var body = "ABCDE12345ABCDE12345ABC";
        var code = body + Crc8Calculator.Compute(Encoding.ASCII.GetBytes(body)).ToString("X2");

        // The lowercase form passes, so the check ignores case.
        Assert.True(OfflineCodeValidation.VerifyLicenseCode(code.ToLowerInvariant()));
        // The same body with a wrong checksum suffix fails.
        Assert.False(OfflineCodeValidation.VerifyLicenseCode(body + "00"));
        // A valid license code is not a valid renewal code.
        Assert.False(OfflineCodeValidation.VerifyRenewalCode(code));
        Assert.True(OrderCodeValidation.VerifyCode("ORDER1234"));
        // A space makes an order code invalid.
        Assert.False(OrderCodeValidation.VerifyCode("ORDER 1234"));
        // Dashes, spaces and tabs are among the characters IgnoredCharacters strips: "A-B 1\t2"
        // becomes "AB12".
        Assert.Equal("AB12", LicenseCodeFormat.IgnoredCharacters.Replace("A-B 1\t2", string.Empty));
    }
}
