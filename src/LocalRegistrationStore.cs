/*
 * Keeps one LocalRegistration in a file whose path the constructor fixes from the platform type
 * and product GUID. Save and Load pass the shared serializer and the caller's key to the base
 * class's SaveObject and LoadObject. A failed load returns false and a null record.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Local;

/// <summary>
/// Encrypted XML store for the registration record in the per-product folder.
/// </summary>
internal sealed class LocalRegistrationStore : EncryptedXmlFileAccess
{
    public LocalRegistrationStore(PlatformType platformType, Guid productGuid)
    {
        string productFolder = FileLocations.GetProductFolder(platformType, productGuid);
        SetFilePath(Path.Combine(productFolder, StorageFileNames.GetRegistrationFile()));
    }

    /// <summary>
    /// Built once and shared by every instance; FromTypes returns one serializer per type given, so
    /// element 0 serializes LocalRegistration.
    /// </summary>
    private static readonly XmlSerializer Serializer = XmlSerializer.FromTypes(new Type[] { typeof(LocalRegistration) })[0];

    public bool Save(SymmetricKey key, LocalRegistration registration)
    {
        return SaveObject(Serializer, key, registration);
    }

    public bool Load(SymmetricKey key, out LocalRegistration registration)
    {
        registration = null;
        object loaded;
        if (!LoadObject(Serializer, key, out loaded)) return false;
        registration = (LocalRegistration)loaded;
        return true;
    }
}
