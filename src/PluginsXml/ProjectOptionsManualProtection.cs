using System;

namespace WeldaLio.Bo.PluginsXml
{
    /// <summary>
    /// The product's protection options as the project's XML holds them. RsaPublicKeyBlob is the server's
    /// public key as a CSP blob.
    /// </summary>
    public class ProjectOptionsManualProtection
    {
        public ProtectionScheme ProtectionScheme { get; set; }
        public PlatformType PlatformType { get; set; }
        public Guid Version { get; set; }
        public SymmetricKey AesEncryptionKey { get; set; }
        public byte[] RsaPublicKeyBlob { get; set; }
        public RemoteServices RemoteServices { get; set; }
        public string SoftwareName { get; set; }
        public bool NagScreen { get; set; }
        public string PrivacyPolicyLink { get; set; }
        public string PurchaseRenewalLink { get; set; }
        public string WavyImage { get; set; }
    }
}
