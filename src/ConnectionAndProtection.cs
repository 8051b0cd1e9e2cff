using System;
using System.Collections.Generic;
using System.Text;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Request;
using WeldaLio.Services.Encryption;
using ProjectOptionsManualProtection = WeldaLio.Bo.PluginsXml.ProjectOptionsManualProtection;

/// <summary>
/// Sends a request to the license services of the stored server list and opens the answer. The
/// request is encrypted with a fresh key that only the server can read, the answer with the
/// project's key. A certificate file carries the same request or answer.
/// </summary>
internal sealed class ConnectionAndProtection
{
    private readonly PlatformType _platformType;
    private readonly ProxySettings _proxySettings;

    public ConnectionAndProtection(PlatformType platformType, ProxySettings proxySettings)
    {
        _platformType = platformType;
        _proxySettings = proxySettings;
    }

    /// <summary>
    /// The services are tried in order until one answers. False when none answers or the answer
    /// does not open.
    /// </summary>
    public bool SendRequestAndGetObjectResponse(RequestType requestType, RequestBase request, SymmetricKey symmetricKey,
        RsaPublicKey serverPublicKey, Guid version, out object response)
    {
        response = null;
        byte[] postData = BuildRequestData(requestType, request, serverPublicKey, version);
        foreach (string url in GetServiceUrls(symmetricKey, version))
        {
            byte[] responseData;
            if (GetResponseData(url, requestType, postData, out responseData))
            {
                return OpenResponseData(requestType, responseData, symmetricKey, out response);
            }
        }
        return false;
    }

    /// <summary>
    /// Sends with the keys of the project's options.
    /// </summary>
    public bool SendRequestAndGetObjectResponse(RequestType requestType, RequestBase request,
        ProjectOptionsManualProtection options, out object response)
    {
        RsaPublicKey serverPublicKey;
        RsaService.ImportKey(options.RsaPublicKeyBlob, out serverPublicKey);
        return SendRequestAndGetObjectResponse(requestType, request, PluginsXmlMapper.ToCoreSymmetricKey(options.AesEncryptionKey),
            serverPublicKey, options.Version, out response);
    }

    public static byte[] BuildRequestData(RequestType requestType, RequestBase request, RsaPublicKey serverPublicKey, Guid version)
    {
        SymmetricKey requestKey = new SymmetricKeyGenerator().Generate();
        byte[] content = ContentService.SerializeRequest(requestType, request, requestKey);
        return PostDataEnvelope.BuildRequestPostData(requestType, CryptoService.Encrypt(requestKey, serverPublicKey), content, version);
    }

    /// <summary>
    /// False when the data is no answer to a request of this type under this key.
    /// </summary>
    public static bool OpenResponseData(RequestType requestType, byte[] responseData, SymmetricKey symmetricKey, out object response)
    {
        response = null;
        byte[] key, content;
        return PostDataEnvelope.ExtractDataFromRequestPostData(requestType, responseData, out key, out content) &&
               ContentService.DeserializeContent(requestType, content, symmetricKey, out response);
    }

    /// <summary>
    /// Each server's host followed by the relative URL of each service of the same version.
    /// </summary>
    private IEnumerable<string> GetServiceUrls(SymmetricKey symmetricKey, Guid version)
    {
        RemoteServices remoteServices;
        if (!new RemoteServicesService(_platformType, version).LoadFromLocalRegistration(symmetricKey, out remoteServices)) yield break;
        foreach (LicenseServer server in remoteServices.LicenseServers)
        {
            foreach (LicenseService service in remoteServices.LicenseServices)
            {
                if (service.Version == server.Version) yield return server.Host + service.RelativeUrl;
            }
        }
    }

    private bool GetResponseData(string url, RequestType requestType, byte[] postData, out byte[] responseData)
    {
        responseData = null;
        HttpSender httpSender = new HttpSender(_proxySettings);
        httpSender.SetUrl(url);
        List<KeyValuePair<string, string>> postValues = new List<KeyValuePair<string, string>>();
        postValues.Add(new KeyValuePair<string, string>(requestType.ToString(), Convert.ToBase64String(postData)));
        Encoding encoding;
        return httpSender.SendPostRequest(postValues, TextLookup.Get(-2129184241)) &&
               httpSender.GetResponseData(65536, out responseData, out encoding);
    }
}
