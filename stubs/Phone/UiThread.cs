// Stand-in for Android's main thread: one thread that is the main Looper, MAUI's dispatcher and MainThread.
// It runs all that is posted to it in order (PhoneHost.PostToUiThread, Dispatcher, await continuations of the UI).
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Phone;

sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> queue = new();
    private readonly Thread thread;
    private int pending;
    private long lastWork = Environment.TickCount64;

    /// <summary>Told of an exception that escaped a piece of UI work (on Android, the app would crash).</summary>
    public Action<Exception> Crashed = e => Console.Error.WriteLine(e);

    public UiThread()
    {
        thread = new Thread(() =>
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Crashed(e); }
                lastWork = Environment.TickCount64;
                Interlocked.Decrement(ref pending);
            }
        }) { IsBackground = true, Name = "main" };
        thread.Start();
    }

    public bool IsUiThread => Thread.CurrentThread == thread;

    public void Post(Action action)
    {
        Interlocked.Increment(ref pending);
        queue.Add(action);
    }

    /// <summary>Runs the function on the UI thread and waits for its result.</summary>
    public T Invoke<T>(Func<T> function)
    {
        if (IsUiThread)
            return function();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(() =>
        {
            try { done.SetResult(function()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action action) => Invoke(() => { action(); return 0; });

    /// <summary>Waits until the UI thread has had nothing to do for quietMillis, or maxMillis have passed.</summary>
    public void Settle(int quietMillis, int maxMillis)
    {
        long end = Environment.TickCount64 + maxMillis;
        while (Environment.TickCount64 < end && (Volatile.Read(ref pending) > 0 || Environment.TickCount64 - lastWork < quietMillis))
            Thread.Sleep(20);
    }

    public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

    public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

    public override SynchronizationContext CreateCopy() => this;

    public bool IsDispatchRequired => !IsUiThread;

    public bool Dispatch(Action action)
    {
        Post(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Post(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    public IDispatcher GetForCurrentThread() => this;

    private sealed class Timer(UiThread ui) : IDispatcherTimer
    {
        private System.Threading.Timer timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            System.Threading.Timer own = null;
            own = timer = new System.Threading.Timer(_ => ui.Post(() =>
            {
                if (timer != own)
                    return;
                if (!IsRepeating)
                    Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
