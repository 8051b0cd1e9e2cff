/*
 * Starts external programs and reports failures in a message box, returning false. OpenUrl gives a
 * path or URL to the shell. BrowserLauncher finds the executable registered to open .htm files and
 * starts it with the URL as its argument.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

internal sealed class ProcessLauncher
{
    public static bool OpenUrl(string filePath)
    {
        try
        {
            Process process = new Process();
            process.StartInfo.FileName = filePath;
            // With shell execution the system picks the handler, so a URL or document opens in its
            // associated program.
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.RedirectStandardOutput = false;
            process.Start();

        }
        catch (Exception exc)
        {
            MessageBox.Show(exc.Message);
            return false;
        }
        return true;
    }

    public sealed class BrowserLauncher
    {
        public static bool OpenWithDefaultBrowser(string url)
        {
            if (String.IsNullOrEmpty(url)) return false;

            // The default value of .htm names its file class (.htm itself when it names none), and
            // the default value of that class's open command is read. The fallback applies only when
            // the key exists but the value does not.
            string htmClass = (string)Registry.GetValue(Registry.ClassesRoot + @"\.htm", string.Empty, null) ?? ".htm";
            // Joining the key with a string uses its name, HKEY_CLASSES_ROOT, forming a full path
            // for Registry.GetValue.
            string navigatorPath = (string)Registry.GetValue(Registry.ClassesRoot + @"\" + htmClass + @"\shell\open\command", string.Empty, "iexplore.exe");
            // A missing command key gives null, which this check also catches.
            if (String.IsNullOrEmpty(navigatorPath)) return false;

            navigatorPath = navigatorPath.Trim(new char[] { '"' });
            navigatorPath = navigatorPath.ToLower();

            // Example: the value "c:\b\app.exe" -- "%1" (with the outer quotes) trims to
            // c:\b\app.exe" -- "%1, and the cut after .exe leaves c:\b\app.exe.
            int exeIndex = navigatorPath.IndexOf(".exe", StringComparison.InvariantCultureIgnoreCase);
            if (exeIndex < 0) return false;

            navigatorPath = navigatorPath.Substring(0, exeIndex + 4);

            try
            {
                Process process = new Process();
                process.StartInfo.FileName = navigatorPath;
                // Wrapping the URL in quotes with inner quotes turned into %22 passes it as one
                // argument. Placeholders such as %1 from the registry command are dropped with the
                // rest of the command.
                process.StartInfo.Arguments = "\"" + url.Replace("\"", "%22") + "\"";
                process.StartInfo.UseShellExecute = true;
                process.Start();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                return false;
            }

            return true;
        }
    }
}
