/*
 * Keeps an activation record in an encrypted XML file in the product folder for a platform type
 * and product GUID, with encryption and file I/O handled by the EncryptedXmlFileAccess base.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Local;

internal sealed class LocalActivationStore : EncryptedXmlFileAccess
{
    public LocalActivationStore(PlatformType platformType, Guid productGuid)
    {
        string productFolder = FileLocations.GetProductFolder(platformType, productGuid);
        SetFilePath(Path.Combine(productFolder, StorageFileNames.GetActivationFile()));
    }

    /// <summary>
    /// Created once for the type and shared by every instance.
    /// </summary>
    private static readonly XmlSerializer Serializer = XmlSerializer.FromTypes(new Type[] { typeof(LocalActivation) })[0];

    public bool Save(SymmetricKey key, LocalActivation activation)
    {
        return SaveObject(Serializer, key, activation);
    }

    /// <summary>
    /// Load stored activation, succeeds only when it was made for the given platform bindings
    /// </summary>
    public bool Load(SymmetricKey key, PlatformBindings currentBindings, out LocalActivation activation)
    {
        activation = null;
        object loaded;
        if (!LoadObject(Serializer, key, out loaded)) return false;
        LocalActivation storedActivation = (LocalActivation)loaded;
        // A record saved under other hardware bindings is treated as missing. currentBindings must
        // be non-null, since Equals is called on it.
        if (!currentBindings.Equals(storedActivation.CurrentBindings)) return false;
        activation = storedActivation;
        return true;
    }
}
