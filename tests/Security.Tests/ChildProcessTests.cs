/*
 * Runs this test assembly again as a child process in a named mode, then checks the child's stdout
 * and exit code, for behavior that ends the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// What ends its process runs in a child process: this test assembly's Main (Program.cs).
public sealed class ChildProcessTests
{
    private static string RunChild(string mode, out int exitCode)
    {
        // Starts Security.Tests.exe from the test output folder with the mode as its only
        // argument.
        var info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Security.Tests.exe"), mode)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        };
        using (var child = Process.Start(info))
        {
            // Reads all output before waiting, so the child never blocks on a full pipe; the
            // 30-second wait fails the test if the child hangs.
            var output = child.StandardOutput.ReadToEnd();
            Assert.True(child.WaitForExit(30000));
            exitCode = child.ExitCode;
            // Drops carriage returns, so the expected text can use plain \n line ends.
            return output.Replace("\r", "");
        }
    }

    [Fact]
    public void ExitMessageThreadShowsTheMessageAfterItsDelayThenEndsTheProcessWithZero()
    {
        int exitCode;
        Assert.Equal("shown: Closing\n", RunChild("exit-message", out exitCode));
        Assert.Equal(0, exitCode);
    }

    [Fact]
    public void ClosingThePopupOfAProductNeverActivatedEndsTheSoftware()
    {
        int exitCode;
        Assert.Equal("", RunChild("close-software", out exitCode));
        Assert.Equal(0, exitCode);
    }
}
