/*
 * Asks to release hardware bindings from a license and returns per-binding results in a local
 * model. UnbindMany chooses the path from the configured protection scheme. ControlUpdate and
 * SemiOnline send an encrypted UnbindManyHardware request with the selected platform bindings to
 * the server. Every other scheme goes offline, where no request is sent and a fixed Ok response is
 * built. Both paths convert through ConvertUnbindResponseToLocalModel, and both return null for an
 * empty license code.
 */
using System;
using System.Collections.Generic;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Local;
using WeldaLio.Bo.Core.Request;
using WeldaLio.Bo.Core.Response;
using WeldaLio.Services.Encryption;
using ProjectOptionsManualProtection = WeldaLio.Bo.PluginsXml.ProjectOptionsManualProtection;

internal sealed class HardwareUnbindService
{
    private readonly ProjectOptionsManualProtection _options;
    private readonly ProxySettings _proxySettings;

    public HardwareUnbindService(ProjectOptionsManualProtection options, ProxySettings proxySettings)
    {
        _options = options;
        _proxySettings = proxySettings;
    }

    private LocalUnbindManyHardware UnbindOnline(string licenseCode, PlatformBindings[] selectedPlatforms)
    {
        if (string.IsNullOrEmpty(licenseCode)) return null;
        // Repeats UnbindMany's routing, so a direct call under another scheme throws instead of
        // sending a request.
        if (_options.ProtectionScheme != ProtectionScheme.ControlUpdate && _options.ProtectionScheme != ProtectionScheme.SemiOnline) throw new ApplicationException("Internal error, Probably Library Project is not up to date");

        UnbindManyHardwareRequest request = new UnbindManyHardwareRequest()
                                                {
                                                    ClientRsaPublicKey = null,
                                                    PlatformsBindings = selectedPlatforms,
                                                    LicenseCode = licenseCode
                                                };


        RsaPublicKey rsaPublicKey;
        // The server public key comes from the options blob and the AES key from the options. Both
        // go to SendRequestAndGetObjectResponse together with the project version.
        RsaService.ImportKey(_options.RsaPublicKeyBlob, out rsaPublicKey);

        SymmetricKey symmetricKey = PluginsXmlMapper.ToCoreSymmetricKey(_options.AesEncryptionKey);

        ConnectionAndProtection connection = new ConnectionAndProtection(_options.PlatformType, _proxySettings);
        object responseObj;
        // A failed exchange returns null, the same value an empty license code gives, so callers
        // cannot tell these cases apart.
        if (!connection.SendRequestAndGetObjectResponse(RequestType.UnbindManyHardware, request, symmetricKey,
            rsaPublicKey, _options.Version, out responseObj)) return null;

        // The cast expects an UnbindManyHardwareResponse for this request type, and any other
        // object throws InvalidCastException.
        UnbindManyHardwareResponse response = (UnbindManyHardwareResponse) responseObj;
        return ConvertUnbindResponseToLocalModel(response);
    }

    private LocalUnbindManyHardware UnbindOffline(string licenseCode)
    {
        if (string.IsNullOrEmpty(licenseCode)) return null;
        // UnbindMany sends every scheme other than ControlUpdate and SemiOnline here, so any
        // scheme except Offline throws.
        if (ProtectionScheme.Offline != _options.ProtectionScheme) throw new ApplicationException("Internal error, Probably Library Project is not up to date");

        // Offline unbinding reports success for any non-empty code, building the response from the
        // Ok code with its name as the message.
        UnbindManyHardwareResponse response = new UnbindManyHardwareResponse(
            UnbindHardwareResponseCode.Ok.ToString(), UnbindHardwareResponseCode.Ok);
        return ConvertUnbindResponseToLocalModel(response);
    }

    public LocalUnbindManyHardware UnbindMany(string licenseCode, PlatformBindings[] selectedPlatforms)
    {
        if (_options.ProtectionScheme == ProtectionScheme.ControlUpdate || _options.ProtectionScheme == ProtectionScheme.SemiOnline)
        {
            return UnbindOnline(licenseCode, selectedPlatforms);
        }
        return UnbindOffline(licenseCode);
    }

    private static LocalUnbindManyHardware ConvertUnbindResponseToLocalModel(UnbindManyHardwareResponse response)
    {
        LocalUnbindManyHardware result = new LocalUnbindManyHardware();

        List<LocalUnbindHardwareResult> results = new List<LocalUnbindHardwareResult>();
        // Each server result becomes one local result with the same message and a code mapped by
        // UnbindResponseCodeConvert, keeping their order.
        foreach (UnbindHardwareResult unbindResult in response.UnbindResults)
        {
            LocalUnbindHardwareResponseCode responseCode = UnbindResponseCodeConvert.ToLocal(unbindResult.ResponseCode);
            results.Add(new LocalUnbindHardwareResult(unbindResult.Message, responseCode));
        }
        result.UnbindResults = results.ToArray();
        return result;
    }
}
