using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Request;
using WeldaLio.Bo.Core.Response;

namespace WeldaLio.Services.Encryption
{
    /// <summary>
    /// The body of an exchange: the request or its answer as XML, encrypted with a symmetric key.
    /// </summary>
    internal static class ContentService
    {
        private static readonly Dictionary<RequestType, Type> ResponseTypes = new Dictionary<RequestType, Type>()
        {
            { RequestType.GetRemoteServices, typeof(RemoteServicesResponse) },
            { RequestType.Activation, typeof(ActivationResponse) },
            { RequestType.Registration, typeof(RegistrationResponse) },
            { RequestType.Renewal, typeof(RenewalResponse) },
            { RequestType.UnbindManyHardware, typeof(UnbindManyHardwareResponse) },
            { RequestType.SubscribeToNews, typeof(SubscribeResponse) }
        };

        public static byte[] SerializeRequest(RequestType requestType, RequestBase request, SymmetricKey key)
        {
            return AesXmlSerializer.Serialize(new XmlSerializer(request.GetType()), key, request);
        }

        /// <summary>
        /// Opens the answer to a request of the given type. False when the key or the type does not
        /// fit.
        /// </summary>
        public static bool DeserializeContent(RequestType requestType, byte[] content, SymmetricKey key, out object response)
        {
            return AesXmlSerializer.TryDeserialize(new XmlSerializer(ResponseTypes[requestType]), key, content, out response);
        }
    }
}
