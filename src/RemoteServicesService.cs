/*
 * Reads and writes the core RemoteServices list in a file under the product folder, whose path the
 * constructor fixes. Both methods pass the shared serializer and the caller's key to the base
 * class. A failed load returns false and a null list.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;

/// <summary>
/// Encrypted XML store for the server list in the per-product folder.
/// </summary>
internal sealed class RemoteServicesService : EncryptedXmlFileAccess
{
    public RemoteServicesService(PlatformType platformType, Guid productGuid)
    {
        string productFolder = FileLocations.GetProductFolder(platformType, productGuid);
        SetFilePath(Path.Combine(productFolder, StorageFileNames.GetRemoteServicesFile()));
    }

    /// <summary>
    /// Created once for all instances; element 0 is the serializer for RemoteServices, the only
    /// type given.
    /// </summary>
    private static readonly XmlSerializer Serializer = XmlSerializer.FromTypes(new Type[] { typeof(RemoteServices) })[0];

    public bool SaveToLocalRegistration(SymmetricKey key, RemoteServices remoteServices)
    {
        return SaveObject(Serializer, key, remoteServices);
    }

    public bool LoadFromLocalRegistration(SymmetricKey key, out RemoteServices remoteServices)
    {
        remoteServices = null;
        object loaded;
        if (!LoadObject(Serializer, key, out loaded)) return false;
        remoteServices = (RemoteServices)loaded;
        return true;
    }
}
