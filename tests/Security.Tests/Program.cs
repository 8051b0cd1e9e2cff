using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.PluginsXml;
using WeldaLio.Constants;

// Entry point for the checks that must end a process of their own (ChildProcessTests). A child
// that goes on past the point where its process should have ended says so and returns 1.
internal static class Program
{
    [STAThread]
    private static int Main(string[] args)
    {
        if (args[0] == "exit-message")
        {
            var closer = new TestSupport.DialogCloser();
            closer.Closed += title => Console.WriteLine("shown: " + title);
            new ExitMessageThread("The trial has ended.", "Closing", 200, 300).Start();
            Thread.Sleep(20000);
        }
        else if (args[0] == "close-software")
        {
            var settings = new PopupWindowSettings() { HowToClose = PopupCloseBehavior.CloseSoftware };
            var context = new LicenseContext(TestSupport.NewOptions(ProtectionScheme.Offline, "http://127.0.0.1:1/"), settings);
            var pages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pages");
            var form = new PopupForm(context, new PopupPresenter(pages), PopupType.TrialActivationDirectly);
            form.Shown += (sender, e) => form.Close();
            Application.Run(form);
        }
        Console.WriteLine("still running");
        return 1;
    }
}
