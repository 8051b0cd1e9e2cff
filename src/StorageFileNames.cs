/// <summary>
/// File names of the stores in the product folder.
/// </summary>
internal static class StorageFileNames
{
    public static string GetActivationFile()
    {
        return "activation.dat";
    }

    public static string GetRegistrationFile()
    {
        return "registration.dat";
    }

    public static string GetProductUpdatesFile()
    {
        return "updates.dat";
    }

    public static string GetRemoteServicesFile()
    {
        return "services.dat";
    }
}
