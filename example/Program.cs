using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using WeldaLio.Bo.PluginsXml;
using WeldaLio.Constants;

// The host application's part: loads the product's options and the popup settings, then shows
// the license popup for the page named by the first argument.
internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        object options;
        XmlFileService.TryLoad(Path.Combine(folder, "product.xml"), new XmlSerializer(typeof(ProjectOptionsManualProtection)), out options);
        var settings = new PopupSettingsStore(Path.Combine(folder, "popup.xml")).Load();
        var popupType = args.Length > 0 ? (PopupType)Enum.Parse(typeof(PopupType), args[0]) : PopupType.TrialActivationDirectly;
        var context = new LicenseContext((ProjectOptionsManualProtection)options, settings);
        Application.Run(new PopupForm(context, new PopupPresenter(Path.Combine(folder, "Pages")), popupType));
    }
}
