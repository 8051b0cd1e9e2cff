/*
 * Starts the LicenseServer program as a child process on a loopback port found by briefly binding
 * port 0, and waits for its listening line before the constructor returns. Every later stdout line
 * is appended under a lock to a list that tests read with Lines or poll with WaitForLines. Dispose
 * kills the process if it is still running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// Runs stubs/LicenseServer on a free loopback port and collects the lines it prints.
internal sealed class LicenseServerProcess : IDisposable
{
    private readonly List<string> lines = new List<string>();
    private readonly ManualResetEvent started = new ManualResetEvent(false);
    private readonly Process process = new Process();

    public LicenseServerProcess()
    {
        // Binding port 0 lets the OS choose a free port; the probe is stopped so the child can
        // bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseServer.exe");
        process.StartInfo.Arguments = Port.ToString();
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardOutput = true;
        process.OutputDataReceived += OnLine;
        process.Start();
        process.BeginOutputReadLine();
        // Waits at most 20 seconds for the listening line, then returns either way.
        started.WaitOne(20000);
    }

    public int Port { get; }

    public string Url => "http://127.0.0.1:" + Port + "/";

    public string[] Lines()
    {
        lock (lines)
        {
            return lines.ToArray();
        }
    }

    public string[] WaitForLines(int count)
    {
        // Polls every 100 ms for at most about 10 seconds, then returns whatever lines exist, so a
        // shortfall shows up in the caller's assertion.
        for (int i = 0; i < 100 && Lines().Length < count; i++)
        {
            Thread.Sleep(100);
        }
        return Lines();
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            process.Kill();
        }
        process.Dispose();
    }

    private void OnLine(object sender, DataReceivedEventArgs e)
    {
        // The readiness line only sets the event and is never stored, so Lines holds just the
        // lines that follow it.
        if (e.Data != null && e.Data.StartsWith("listening"))
        {
            started.Set();
        }
        else if (e.Data != null)
        {
            // OutputDataReceived runs on another thread, hence the lock shared with Lines; a null
            // Data marks the end of output and is skipped.
            lock (lines)
            {
                lines.Add(e.Data);
            }
        }
    }
}
