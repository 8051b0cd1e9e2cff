using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Local;
using WeldaLio.Bo.Core.Request;
using WeldaLio.Bo.Core.Response;
using WeldaLio.Bo.PluginsXml;

namespace WeldaLio.Services
{
    /// <summary>
    /// Renews a license with a renewal code at the license server.
    /// </summary>
    internal sealed class ClientRenewalWorker
    {
        private readonly ProjectOptionsManualProtection _options;
        private readonly ProxySettings _proxySettings;

        public ClientRenewalWorker(ProjectOptionsManualProtection options, ProxySettings proxySettings)
        {
            _options = options;
            _proxySettings = proxySettings;
        }

        /// <summary>
        /// Null when no server answered.
        /// </summary>
        public LocalRenewal Renew(string renewalCode, string licenseCode)
        {
            object response;
            RenewalRequest request = new RenewalRequest() { RenewalCode = renewalCode, LicenseCode = licenseCode };
            ConnectionAndProtection connection = new ConnectionAndProtection(_options.PlatformType, _proxySettings);
            if (!connection.SendRequestAndGetObjectResponse(RequestType.Renewal, request, _options, out response)) return null;
            return ToLocalRenewal((RenewalResponse)response);
        }

        public static LocalRenewal ToLocalRenewal(RenewalResponse response)
        {
            return new LocalRenewal()
            {
                ClientResponseCode = response.ResponseCode,
                Message = response.Message,
                LicenseInfo = response.LicenseInfo,
                PublicId = response.PublicId
            };
        }
    }
}
