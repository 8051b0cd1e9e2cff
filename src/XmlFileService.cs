/*
 * Reads or writes one object as XML through a serializer the caller supplies, and turns any
 * exception from opening, creating or serializing into a false return.
 */
using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Plain XML files. Every failure is reported as false.
/// </summary>
internal static class XmlFileService
{
    public static bool TryLoad(string path, XmlSerializer serializer, out object loaded)
    {
        // Set before the try, so the out value is null on every failed load.
        loaded = null;
        try
        {
            using (FileStream stream = File.OpenRead(path))
            {
                loaded = serializer.Deserialize(stream);
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool Save(string path, XmlSerializer serializer, object toSave)
    {
        try
        {
            // File.Create replaces any file already at path before serialization begins.
            using (FileStream stream = File.Create(path))
            {
                serializer.Serialize(stream, toSave);
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }
}
