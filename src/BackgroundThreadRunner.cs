/*
 * Base for running an overridable Run on one ManagedThread. Start is ignored while that thread
 * runs. Join polls every 100 ms while pumping Windows Forms messages, so a UI caller keeps
 * responding.
 */
using System.Threading;
using System.Windows.Forms;

internal class BackgroundThreadRunner
{
    private readonly ManagedThread _thread = new ManagedThread();

    public void Start()
    {
        if (_thread.IsRunning()) return;
        _thread.Start(new ThreadStart(Run));
    }

    protected void SetApartmentState(ApartmentState state)
    {
        _thread.SetApartmentState(state);
    }

    public void Join()
    {
        while (_thread.IsRunning())
        {
            Application.DoEvents();
            ManagedThread.Sleep(_thread, 100);
        }
    }

    protected virtual void Run()
    {
    }
}
