// Stand-in for Android's main-thread looper and MAUI's Android dispatcher: the app's main thread is the
// thread that runs the host (AndroidHost), and work posted to it (Dispatcher.Dispatch,
// MainThread.BeginInvokeOnMainThread, await continuations captured on the main thread) waits in a queue
// until the host runs it. Off the main thread there is no dispatcher, as on Android.
using Microsoft.Maui.Dispatching;

namespace Android.Host;

static class MainLooper
{
    static readonly object gate = new();
    static readonly Queue<Action> queue = new();
    static Thread mainThread;

    public static readonly LooperDispatcher Dispatcher = new();
    public static readonly LooperDispatcherProvider DispatcherProvider = new();
    static readonly LooperSynchronizationContext syncContext = new();

    public static bool IsMainThread => Thread.CurrentThread == mainThread;

    /// <summary>
    /// Makes the calling thread the main thread (the one the host runs the queue on) and installs the
    /// main thread's synchronization context until the returned scope is disposed, so that awaits in
    /// code run now continue on the main thread. Outside such a scope the thread keeps its own context
    /// (a test's awaits are not sent to a queue nobody runs).
    /// </summary>
    public static IDisposable Enter()
    {
        mainThread = Thread.CurrentThread;
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(syncContext);
        return new Scope(previous);
    }

    sealed class Scope(SynchronizationContext previous) : IDisposable
    {
        public void Dispose() => SynchronizationContext.SetSynchronizationContext(previous);
    }

    /// <summary>Drops work left over from an earlier run of the app in this process.</summary>
    public static void Reset()
    {
        lock (gate)
            queue.Clear();
    }

    public static void Post(Action action)
    {
        lock (gate)
        {
            queue.Enqueue(action);
            Monitor.PulseAll(gate);
        }
    }

    /// <summary>Runs one queued item, waiting up to <paramref name="waitMs"/> for one; false when none came.</summary>
    public static bool RunOne(int waitMs)
    {
        Action action;
        lock (gate)
        {
            if (queue.Count == 0 && waitMs > 0)
                Monitor.Wait(gate, waitMs);
            if (queue.Count == 0)
                return false;
            action = queue.Dequeue();
        }
        action();
        return true;
    }
}

sealed class LooperSynchronizationContext : SynchronizationContext
{
    public override void Post(SendOrPostCallback d, object state) => MainLooper.Post(() => d(state));

    public override void Send(SendOrPostCallback d, object state)
    {
        if (MainLooper.IsMainThread)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        Exception error = null;
        MainLooper.Post(() =>
        {
            try { d(state); }
            catch (Exception e) { error = e; }
            finally { done.Set(); }
        });
        done.Wait();
        if (error != null)
            throw error;
    }

    public override SynchronizationContext CreateCopy() => this;
}

sealed class LooperDispatcher : IDispatcher
{
    public bool IsDispatchRequired => !MainLooper.IsMainThread;

    public bool Dispatch(Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        MainLooper.Post(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        Timer timer = null;
        timer = new Timer(_ =>
        {
            timer.Dispose();
            MainLooper.Post(action);
        });
        timer.Change(delay, Timeout.InfiniteTimeSpan);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new LooperTimer();
}

sealed class LooperDispatcherProvider : IDispatcherProvider
{
    public IDispatcher GetForCurrentThread() => MainLooper.IsMainThread ? MainLooper.Dispatcher : null;
}

/// <summary>A dispatcher timer whose ticks run on the main thread.</summary>
sealed class LooperTimer : IDispatcherTimer
{
    Timer timer;

    public TimeSpan Interval { get; set; }

    public bool IsRepeating { get; set; } = true;

    public bool IsRunning => timer != null;

    public event EventHandler Tick;

    public void Start()
    {
        if (IsRunning)
            return;
        timer = new Timer(_ => MainLooper.Post(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        timer?.Dispose();
        timer = null;
    }

    void OnTick()
    {
        if (!IsRunning)
            return;
        if (!IsRepeating)
            Stop();
        Tick?.Invoke(this, EventArgs.Empty);
    }
}
