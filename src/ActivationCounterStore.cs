/*
 * Persists a per-product integer counter as a value under a fixed current-user registry key. The
 * value name is built from the product GUID and a storage name. The number is stored as the Base64
 * of its decimal text. Save and TryLoad share GetValueName and the key path, so they address the
 * same value.
 */
using System;
using System.Text;
using Microsoft.Win32;

internal static class ActivationCounterStore
{
    private static string GetValueName(Guid productGuid)
    {
        // Both the GUID format and the outer format string come from TextLookup, and the storage
        // name is the second format argument.
        return string.Format(TextLookup.Get(-2129182892), productGuid.ToString(TextLookup.Get(-2129182873)),
            FileLocations.GetStorageName());
    }

    private static string Encode(int counter)
    {
        // Example: 42 becomes the text "42", whose digit bytes 0x34 0x32 Base64-encode to "NDI=".
        return Convert.ToBase64String(Encoding.Default.GetBytes(counter.ToString()));
    }

    private static int Decode(string value)
    {
        // Throws if the stored text is not valid Base64 or does not decode to an integer, and
        // TryLoad does not catch this.
        return Convert.ToInt32(Encoding.Default.GetString(Convert.FromBase64String(value)));
    }

    public static bool Save(Guid productGuid, int counter)
    {
        return RegistryService.WriteValue(Registry.CurrentUser, TextLookup.Get(-2129186600), GetValueName(productGuid), Encode(counter));
    }

    public static bool TryLoad(Guid productGuid, out int counter)
    {
        counter = 0;
        string storedValue;
        if (!RegistryService.TryReadValue(Registry.CurrentUser, TextLookup.Get(-2129186600), GetValueName(productGuid), out storedValue))
        {
            return false;
        }
        counter = Decode(storedValue);
        // A negative stored value is clamped to zero but still counts as a successful load.
        if (counter < 0)
        {
            counter = 0;
        }
        return true;
    }
}
