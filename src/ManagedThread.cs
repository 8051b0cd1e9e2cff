using System.Threading;

/// <summary>
/// One background thread that can be started again once it has ended. The apartment state is kept
/// until Start.
/// </summary>
internal sealed class ManagedThread
{
    private Thread _thread;
    private ApartmentState? _apartmentState;

    public void Start(ThreadStart start)
    {
        _thread = new Thread(start) { IsBackground = true };
        if (_apartmentState.HasValue)
        {
            _thread.SetApartmentState(_apartmentState.Value);
        }
        _thread.Start();
    }

    public bool IsRunning()
    {
        return _thread != null && _thread.IsAlive;
    }

    public void SetApartmentState(ApartmentState state)
    {
        _apartmentState = state;
    }

    /// <summary>
    /// Suspends the calling thread, which waits on behalf of the given one.
    /// </summary>
    public static void Sleep(ManagedThread thread, int milliseconds)
    {
        Thread.Sleep(milliseconds);
    }
}
