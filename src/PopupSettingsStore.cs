/*
 * Loads and saves popup window settings as plain XML at a path fixed per instance, through
 * XmlFileService.
 */
using System;
using System.Xml.Serialization;
using WeldaLio.Bo.Core;

internal sealed class PopupSettingsStore
{
    private readonly string _filePath;

    public PopupSettingsStore(string filePath)
    {
        _filePath = filePath;
    }

    private static readonly XmlSerializer Serializer = XmlSerializer.FromTypes(new Type[] { typeof(PopupWindowSettings) })[0];

    public PopupWindowSettings Load()
    {
        object settings;
        // Any load failure becomes null, so callers must treat null as no stored settings.
        if (!XmlFileService.TryLoad(_filePath, Serializer, out settings)) return null;
        return (PopupWindowSettings)settings;
    }

    public bool Save(PopupWindowSettings settings)
    {
        return XmlFileService.Save(_filePath, Serializer, settings);
    }
}
