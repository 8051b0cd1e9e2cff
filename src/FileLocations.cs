using System;
using System.IO;
using WeldaLio.Bo;

/// <summary>
/// Where the product keeps its files.
/// </summary>
internal static class FileLocations
{
    public static string GetUserDesktopPath()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
    }

    /// <summary>
    /// The folder and value name that every product of the family shares.
    /// </summary>
    public static string GetStorageName()
    {
        return "WeldaLio";
    }

    /// <summary>
    /// Creates the folder when it is missing. A desktop install shares it between the users, a user
    /// install keeps it per user and a U3 install keeps it on the device.
    /// </summary>
    public static string GetProductFolder(PlatformType platformType, Guid productGuid)
    {
        string baseFolder;
        switch (platformType)
        {
            case PlatformType.WindowsDesktop:
                baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                break;
            case PlatformType.WindowsUser:
                baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                break;
            default:
                baseFolder = Environment.GetEnvironmentVariable("U3_APP_DATA_PATH");
                break;
        }
        return Directory.CreateDirectory(Path.Combine(baseFolder, GetStorageName(), productGuid.ToString())).FullName;
    }
}
