using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Local;
using WeldaLio.Bo.Core.Request;
using WeldaLio.Bo.Core.Response;
using WeldaLio.Bo.PluginsXml;

namespace WeldaLio.Services
{
    /// <summary>
    /// Registers a license code for this computer's bindings with the license server.
    /// </summary>
    internal sealed class ClientRegistrationWorker
    {
        private readonly ProjectOptionsManualProtection _options;
        private readonly ProxySettings _proxySettings;

        public ClientRegistrationWorker(ProjectOptionsManualProtection options, ProxySettings proxySettings)
        {
            _options = options;
            _proxySettings = proxySettings;
        }

        /// <summary>
        /// Null when no server answered.
        /// </summary>
        public LocalRegistration Register(string licenseCode)
        {
            object response;
            ConnectionAndProtection connection = new ConnectionAndProtection(_options.PlatformType, _proxySettings);
            PlatformBindings bindings = new PlatformBindingsProvider().GetPlatformBindings(_options.PlatformType);
            if (!connection.SendRequestAndGetObjectResponse(RequestType.Registration, CreateRequest(bindings, licenseCode), _options, out response)) return null;
            return ToLocalRegistration((RegistrationResponse)response);
        }

        public static RegistrationRequest CreateRequest(PlatformBindings bindings, string licenseCode)
        {
            return new RegistrationRequest() { LicenseCode = licenseCode, CurrentBindings = bindings };
        }

        public static LocalRegistration ToLocalRegistration(RegistrationResponse response)
        {
            return new LocalRegistration()
            {
                ClientResponseCode = response.ResponseCode,
                Message = response.Message,
                LicenseInfo = response.LicenseInfo,
                LicenseCode = response.LicenseCode
            };
        }
    }
}
