/*
 * Copies plugin-settings objects field by field into new instances of the core model types with
 * the same names. RemoteServices is built from the two array converters, which keep element order.
 * The symmetric-key mapper is what the registration and unbind code use to turn the options' AES
 * key into the core type.
 */
using System.Collections.Generic;
using WeldaLio.Bo.Core;
using PluginSettings = WeldaLio.Bo.PluginsXml;

internal sealed class PluginsXmlMapper
{
    public static RemoteServices ToCoreRemoteServices(PluginSettings.RemoteServices remoteServices)
    {
        RemoteServices result = new RemoteServices()
        {
            LicenseServers = ToCoreLicenseServers(remoteServices.LicenseServers),
            LicenseServices = ToCoreLicenseServices(remoteServices.LicenseServices)
        };
        return result;
    }

    public static LicenseService[] ToCoreLicenseServices(PluginSettings.LicenseService[] toConvert)
    {
        List<LicenseService> extList = new List<LicenseService>();
        // A null array throws in the foreach, and an empty array yields an empty result.
        foreach (PluginSettings.LicenseService licenseService in toConvert)
        {
            extList.Add(new LicenseService()
            {
                RelativeUrl = licenseService.RelativeUrl,
                Version = licenseService.Version
            });
        }
        return extList.ToArray();
    }

    public static LicenseServer[] ToCoreLicenseServers(PluginSettings.LicenseServer[] toConvert)
    {
        List<LicenseServer> extList = new List<LicenseServer>();
        foreach (PluginSettings.LicenseServer licenseServer in toConvert)
        {
            // Only Host and Version move over, and any other member of the plugin server type is
            // left behind.
            extList.Add(new LicenseServer()
            {
                Host = licenseServer.Host,
                Version = licenseServer.Version
            });
        }
        return extList.ToArray();
    }

    public static SymmetricKey ToCoreSymmetricKey(PluginSettings.SymmetricKey source)
    {
        // Key and Vector move over unchanged into a new core SymmetricKey.
        return new SymmetricKey() { Key = source.Key, Vector = source.Vector };
    }

    /// <summary>
    /// Convert from plugin(PluginSettings) model to application model
    /// </summary>
    /// <param name="toConvert"></param>
    /// <returns></returns>
    public static RsaPublicKey ToCoreRsaPublicKey(PluginSettings.RsaPublicKey toConvert)
    {
        // Exponent and Modulus move over unchanged.
        return new RsaPublicKey() { Exponent = toConvert.Exponent, Modulus = toConvert.Modulus };
    }
}
