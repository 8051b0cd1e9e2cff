/*
 * Stores and loads the product-updates record as encrypted XML in the product folder for a
 * platform type and product GUID, through the same base-class SaveObject and LoadObject the
 * activation store uses.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Local;

internal sealed class LocalProductUpdatesStore : EncryptedXmlFileAccess
{
    public LocalProductUpdatesStore(PlatformType platformType, Guid productGuid)
    {
        string productFolder = FileLocations.GetProductFolder(platformType, productGuid);
        SetFilePath(Path.Combine(productFolder, StorageFileNames.GetProductUpdatesFile()));
    }

    private static readonly XmlSerializer Serializer = XmlSerializer.FromTypes(new Type[] { typeof(LocalProductUpdates) })[0];

    public bool Save(SymmetricKey key, LocalProductUpdates productUpdates)
    {
        return SaveObject(Serializer, key, productUpdates);
    }

    public bool Load(SymmetricKey key, out LocalProductUpdates productUpdates)
    {
        productUpdates = null;
        object loaded;
        // Unlike the activation store, a loaded record is returned without comparing hardware
        // bindings, and the cast throws if the file held another type.
        if (!LoadObject(Serializer, key, out loaded)) return false;
        productUpdates = (LocalProductUpdates)loaded;
        return true;
    }
}
