/*
 * Fetches a fresh list of remote services and saves it into the local registration for this
 * platform and client GUID. The request is serialized under a new symmetric key, which is
 * encrypted with the given server RSA key and packed with the client GUID into one envelope. URLs
 * are tried in order until one answers. The reply carries an RSA-encrypted key, opened with this
 * call's key pair, that decrypts the response. Any failed step returns false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Request;
using WeldaLio.Bo.Core.Response;
using WeldaLio.Services.Encryption;

internal sealed class RemoteServicesClient
{
    private readonly PlatformType _platformType;
    private readonly ProxySettings _proxySettings;

    public RemoteServicesClient(PlatformType platformType, ProxySettings proxySettings)
    {
        _platformType = platformType;
        _proxySettings = proxySettings;
    }

    /// <summary>
    /// This method is used to get new remote server which will be saved localy
    /// and then used in future to get updates from
    /// </summary>
    /// <param name="remoteServices"></param>
    /// <param name="publicKey"></param>
    /// <param name="clientGuid"></param>
    /// <returns></returns>
    public bool FetchRemoteServices(string[] remoteServices, RsaPublicKey publicKey, SymmetricKey aesEncryptionKey, Guid clientGuid)
    {
        // A new key pair for each call, and only its public half goes into the request.
        RsaKey rsaKey = RsaService.CreateRsaKey();

        RsaPublicKey clientPublicKey = rsaKey.ToPublicKey();

        RequestBase requestBase = new RequestBase() { ClientRsaPublicKey = clientPublicKey };

        SymmetricKeyGenerator keyGenerator = new SymmetricKeyGenerator();
        SymmetricKey clientGeneratedKey = keyGenerator.Generate();

        byte[] serialized = ContentService.SerializeRequest(RequestType.GetRemoteServices, requestBase, clientGeneratedKey);
        
        byte[] encryptedKey = CryptoService.Encrypt(clientGeneratedKey, publicKey);

        byte[] outgoingPostData = PostDataEnvelope.BuildRequestPostData(RequestType.GetRemoteServices, encryptedKey, serialized, clientGuid);

        byte[] incomingPostData = null;
        foreach (string remoteService in remoteServices)
        {
            // Stops at the first URL that returns data, and an empty list leaves incomingPostData
            // null.
            if (GetResponseData(remoteService, outgoingPostData, out incomingPostData)) break;
        }
        
        if (incomingPostData == null) return false;

        byte[] encryptedData, serializedResponse;
        if (!PostDataEnvelope.ExtractDataFromRequestPostData(RequestType.GetRemoteServices, incomingPostData,
                                              out encryptedData, out serializedResponse)) return false;

        object keyObject;
        if (!CryptoService.FirstDecryptThenDeserialize(encryptedData, rsaKey, out keyObject)) return false;
        // The server returns its own symmetric key, distinct from clientGeneratedKey, and only
        // that key decrypts the response content.
        SymmetricKey newRemoteKey = (SymmetricKey)keyObject;

        object responseObject;
        if (!ContentService.DeserializeContent(RequestType.GetRemoteServices, serializedResponse, newRemoteKey, out responseObject)) return false;
        RemoteServicesResponse remoteServicesResponse = (RemoteServicesResponse)responseObject;

        RemoteServicesService remoteServicesService = new RemoteServicesService(_platformType, clientGuid);
        // aesEncryptionKey is used only here, to protect the saved services, and plays no part in
        // the exchange.
        if (!remoteServicesService.SaveToLocalRegistration(aesEncryptionKey, remoteServicesResponse.RemoteServices)) return false;
        return true;
    }

    private bool GetResponseData(string url, byte[] postData, out byte[] responseData)
    {
        responseData = null;
        HttpSender httpSender = new HttpSender(_proxySettings);
        httpSender.SetUrl(url);
        List<KeyValuePair<string, string>> postValues = new List<KeyValuePair<string, string>>();
        // The envelope is sent Base64-encoded as a single form field named after the request type.
        postValues.Add(new KeyValuePair<string, string>(RequestType.GetRemoteServices.ToString(), Convert.ToBase64String(postData)));

        if (!httpSender.SendPostRequest(postValues, TextLookup.Get(-2129184241))) return false;
        Encoding encoding;
        // 65536 is passed as the size argument, and the returned encoding is ignored.
        if (!httpSender.GetResponseData(65536, out responseData, out encoding)) return false;
        return true;
    }
}
