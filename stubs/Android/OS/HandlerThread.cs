// Stand-in for android.os.HandlerThread (Android.OS.HandlerThread): a thread that runs its own Looper.
using System.Threading;

namespace Android.OS
{
    public class HandlerThread : Java.Lang.Thread
    {
        private readonly object _lock = new object();
        private Looper _looper;
        private bool _started;

        public HandlerThread(string name) : base(name)
        {
        }

        public override void Start()
        {
            _started = true;
            base.Start();
        }

        public override void Run()
        {
            Looper.Prepare();
            lock (_lock)
            {
                _looper = Looper.MyLooper();
                Monitor.PulseAll(_lock);
            }
            Looper.Loop();
        }

        /// <summary>Waits until the thread has prepared its looper; null if the thread was never started.</summary>
        public Looper Looper
        {
            get
            {
                if (!_started)
                    return null;
                lock (_lock)
                {
                    while (_looper == null)
                        Monitor.Wait(_lock);
                    return _looper;
                }
            }
        }
    }
}
