// Stand-in for android.os.Handler (Android.OS.Handler): sends messages and actions to a Looper's queue and handles
// them on that looper's thread.
using System;
using Java.Lang;

namespace Android.OS
{
    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        /// <summary>Bound to the calling thread's looper; a thread with none (the phone's UI thread, unless it called
        /// Looper.PrepareMainLooper) gets the main looper.</summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public virtual void HandleMessage(Message msg)
        {
        }

        public virtual void DispatchMessage(Message msg)
        {
            if (msg.Callback != null)
                msg.Callback();
            else
                HandleMessage(msg);
        }

        public Message ObtainMessage(int what)
        {
            return new Message { What = what, Target = this };
        }

        public bool SendMessage(Message msg)
        {
            return Enqueue(msg, 0);
        }

        public bool SendEmptyMessage(int what)
        {
            return Enqueue(ObtainMessage(what), 0);
        }

        public bool SendEmptyMessageDelayed(int what, long delayMillis)
        {
            return Enqueue(ObtainMessage(what), delayMillis);
        }

        public bool Post(Action action)
        {
            return Enqueue(new Message { Callback = action }, 0);
        }

        public bool PostDelayed(IRunnable r, long delayMillis)
        {
            return Enqueue(new Message { Callback = r.Run }, delayMillis);
        }

        private bool Enqueue(Message msg, long delayMillis)
        {
            msg.Target = this;
            return _looper.Enqueue(msg, Looper.Now + System.Math.Max(0, delayMillis));
        }
    }
}
