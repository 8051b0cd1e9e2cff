using System.Xml.Serialization;
using WeldaLio.Bo.Core;
using WeldaLio.Services.Encryption;

/// <summary>
/// Base of the local stores: one object kept as AES-encrypted XML in one hidden file.
/// </summary>
internal abstract class EncryptedXmlFileAccess
{
    private string _filePath;

    protected void SetFilePath(string filePath)
    {
        _filePath = filePath;
    }

    protected bool SaveObject(XmlSerializer serializer, SymmetricKey key, object toSave)
    {
        return FileStore.WriteFile(_filePath, AesXmlSerializer.Serialize(serializer, key, toSave));
    }

    /// <summary>
    /// False when the file is missing, cannot be decrypted with the key or does not deserialize.
    /// </summary>
    protected bool LoadObject(XmlSerializer serializer, SymmetricKey key, out object loaded)
    {
        loaded = null;
        byte[] data;
        return FileStore.ReadFile(_filePath, out data) && AesXmlSerializer.TryDeserialize(serializer, key, data, out loaded);
    }
}
