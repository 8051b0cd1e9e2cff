/*
 * Writes and reads whole files as byte arrays and turns any exception into a false result.
 */
using System;
using System.IO;

internal sealed class FileStore
{
    public static bool WriteFile(string fileName, byte[] data)
    {
        try
        {
            // FileMode.Create truncates an existing file, and FileShare.None keeps other handles
            // out during the write.
            using (FileStream fileStream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fileStream.Write(data, 0, data.Length);
            }
            // A failure to hide the file also returns false, even though the data is already
            // written.
            FileAttributesService.Hide(fileName);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool ReadFile(string fileName, out byte[] data)
    {
        data = null;
        if (!File.Exists(fileName)) return false;
        try
        {
            // ReadWrite sharing lets the file be opened while another handle is writing to it.
            using (FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                data = new byte[(int)fileStream.Length];
                fileStream.Read(data, 0, data.Length);
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }
}
