using System;
using Microsoft.Win32;

internal static class RegistryService
{
    /// <summary>
    /// Creates the key when it is missing. Any failure returns false.
    /// </summary>
    public static bool WriteValue(RegistryKey root, string subKey, string name, string value)
    {
        try
        {
            using (RegistryKey key = root.CreateSubKey(subKey))
            {
                key.SetValue(name, value);
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// False when the key or the value is missing.
    /// </summary>
    public static bool TryReadValue(RegistryKey root, string subKey, string name, out string value)
    {
        value = null;
        using (RegistryKey key = root.OpenSubKey(subKey))
        {
            if (key != null)
            {
                value = key.GetValue(name) as string;
            }
        }
        return value != null;
    }
}
