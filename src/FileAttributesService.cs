using System.IO;

internal static class FileAttributesService
{
    public static void Hide(string path)
    {
        File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.Hidden);
    }
}
