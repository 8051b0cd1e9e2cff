/*
 * Collects identifiers of the current machine into a PlatformBindings that holds hashed
 * BindingCodes and unhashed DisplayCodes. The platform type chooses the set. WindowsDesktop and
 * WindowsUser read one HardwareDataWin snapshot and differ in one binding ("stt" versus "pm"), and
 * WindowsUser also adds the executing user name as a display. WindowsU3 reads HardwareDataU3 into
 * four bindings and one display. Each builder calls FetchInformation once, then reads every value
 * from that object.
 */
using System.Collections.Generic;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;

internal sealed class PlatformBindingsProvider
{
    /// <summary>
    /// Get current hardware platform bindings for specified platform type, null for unknown platform type
    /// </summary>
    /// <param name="platformType"></param>
    /// <returns></returns>
    public PlatformBindings GetPlatformBindings(PlatformType platformType)
    {
        // Unknown types give null, which callers must check, for instance before
        // LocalActivationStore.Load calls Equals on it.
        switch (platformType)
        {
            case PlatformType.WindowsDesktop:
                return GetWindowsDesktopBindings();
            case PlatformType.WindowsUser:
                return GetWindowsUserBindings();
            case PlatformType.WindowsU3:
                return GetWindowsU3Bindings();
            default:
                return null;
        }
    }

    private PlatformBindings GetWindowsDesktopBindings()
    {
        PlatformBindings result = new PlatformBindings();
        result.PlatformType = PlatformType.WindowsDesktop;
        List<BindingCode> bindings = new List<BindingCode>();
        List<DisplayCode> displayCodes = new List<DisplayCode>();

        // FetchInformation runs before any getter, and the using block disposes the reader after
        // all values are read.
        using (HardwareDataWin hardwareDataWin = new HardwareDataWin())
        {
            hardwareDataWin.FetchInformation();
            // The short keys label each code. A saved activation is compared with freshly
            // collected bindings, so altering keys or values can stop stored records from
            // matching.
            bindings.Add(new BindingCode()
            {
                Key = "m",
                Sha2Code = hardwareDataWin.GetMacToHash()
            });
            bindings.Add(new BindingCode()
            {
                Key = "o",
                Sha2Code = hardwareDataWin.GetOsUniqueIdToHash()
            });
            bindings.Add(new BindingCode()
            {
                Key = "os",
                Sha2Code = hardwareDataWin.GetOsNamesToHash()
            });
            bindings.Add(new BindingCode()
            {
                Key = "pn",
                Sha2Code = hardwareDataWin.GetProcessorNamesToHash()
            });
            // The desktop set uses "stt", from system up-time data, where the user set uses "pm".
            bindings.Add(new BindingCode()
            {
                Key = "stt",
                Sha2Code = hardwareDataWin.GetSystemUpTimeToHash()
            }); 
            bindings.Add(new BindingCode()
            {
                Key = "a",
                Sha2Code = hardwareDataWin.GetAdapterNamesToHash()
            });
            result.BindingCodes = bindings.ToArray();

            displayCodes.Add(new DisplayCode()
            {
                Key = "n",
                Code = hardwareDataWin.GetHostName()
            });
            displayCodes.Add(new DisplayCode()
            {
                Key = "d",
                Code = hardwareDataWin.GetDomainName()
            });
            

        }

        // Assigned after the using block, from the list filled inside it.
        result.DisplayCodes = displayCodes.ToArray();
        return result;
    }

    private PlatformBindings GetWindowsUserBindings()
    {
        PlatformBindings result = new PlatformBindings();
        result.PlatformType = PlatformType.WindowsUser;
        List<BindingCode> bindings = new List<BindingCode>();
        List<DisplayCode> displays = new List<DisplayCode>();

        using (HardwareDataWin hardwareDataWin = new HardwareDataWin())
        {
            hardwareDataWin.FetchInformation();

            bindings.Add(new BindingCode()
            {
                Key = "m",
                Sha2Code = hardwareDataWin.GetMacToHash()
            });
            bindings.Add(new BindingCode()
            {
                Key = "o",
                Sha2Code = hardwareDataWin.GetOsUniqueIdToHash()
            });
            bindings.Add(new BindingCode()
            {
                Key = "os",
                Sha2Code = hardwareDataWin.GetOsNamesToHash()
            });
            bindings.Add(new BindingCode()
            {
                Key = "pn",
                Sha2Code = hardwareDataWin.GetProcessorNamesToHash()
            });
            // "pm", from unique processor info, takes the place of the desktop set's "stt".
            bindings.Add(new BindingCode()
            {
                Key = "pm",
                Sha2Code = hardwareDataWin.GetUniqueProcessorInfoToHash()
            });
            bindings.Add(new BindingCode()
            {
                Key = "a",
                Sha2Code = hardwareDataWin.GetAdapterNamesToHash()
            });
            result.BindingCodes = bindings.ToArray();

            displays.Add(new DisplayCode()
            {
                Key = "n",
                Code = hardwareDataWin.GetHostName()
            });
            // The user set adds the executing user name under "un", between host and domain names.
            displays.Add(new DisplayCode()
            {
                Key = "un",
                Code = hardwareDataWin.GetExecutingUserName()
            });
            displays.Add(new DisplayCode()
            {
                Key = "d",
                Code = hardwareDataWin.GetDomainName()
            });
        }
        result.DisplayCodes = displays.ToArray();

        return result;
    }

    private PlatformBindings GetWindowsU3Bindings()
    {
        PlatformBindings result = new PlatformBindings() { PlatformType = PlatformType.WindowsU3 };

        // Unlike HardwareDataWin, this reader is not wrapped in a using block.
        HardwareDataU3 hardwareDataU3 = new HardwareDataU3();
        hardwareDataU3.FetchInformation();

        List<BindingCode> bindings = new List<BindingCode>();
        List<DisplayCode> displayCodes = new List<DisplayCode>();


        bindings.Add(new BindingCode()
        {
            Key = "v",
            Sha2Code = hardwareDataU3.GetU3VolumeIdToHash()
        });
        bindings.Add(new BindingCode()
        {
            Key = "p",
            Sha2Code = hardwareDataU3.GetU3PhysicalDriveIdToHash()
        });
        bindings.Add(new BindingCode()
        {
            Key = "e",
            Sha2Code = hardwareDataU3.GetU3ExtraInfoToHash()
        });
        bindings.Add(new BindingCode()
        {
            Key = "h",
            Sha2Code = hardwareDataU3.GetU3HostIdToHash()
        });
        result.BindingCodes = bindings.ToArray();

        // Key "h" appears in both lists, hashed in the bindings and as plain text here.
        displayCodes.Add(new DisplayCode()
        {
            Key = "h",
            Code = hardwareDataU3.GetU3HostIdToString()
        });
        result.DisplayCodes = displayCodes.ToArray();
        return result;
    }

}
