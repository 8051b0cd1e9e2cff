/*
 * Ends the process after a random pause, first showing a modal message when one is set.
 */
using System;
using WeldaLio.Forms;

internal sealed class ExitMessageThread : BackgroundThreadRunner
{
    private readonly int _minDelay;
    private readonly int _maxDelay;
    private readonly string _message;
    private readonly string _title;
    private readonly ManagedThread _delayThread = new ManagedThread();

    public ExitMessageThread(string message, string title, int minDelay, int maxDelay)
    {
        _title = title;
        _message = message;
        _minDelay = minDelay;
        _maxDelay = maxDelay;
    }

    protected override void Run()
    {
        // Next excludes the upper bound and throws if maxDelay is below minDelay, and the drawn
        // value is the pause passed to Sleep.
        int delay = new Random().Next(_minDelay, _maxDelay);
        ManagedThread.Sleep(_delayThread, delay);
        if (!string.IsNullOrEmpty(_message))
        {
            using (FormMessageBox messageBox = new FormMessageBox(_message, _title, true))
            {
                messageBox.ShowDialog();
            }
        }
        // Reached whether or not a message was shown, so an empty message means a silent exit
        // after the delay.
        Environment.Exit(0);
    }
}
