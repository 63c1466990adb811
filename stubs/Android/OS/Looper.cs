// Stand-in for android.os.Looper (Android.OS.Looper): a thread's message queue, run in time order. The main looper's
// messages run on the phone's UI thread, handed over through PhoneHost.PostToUiThread.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic]
        private static Looper _myLooper;
        private static Looper _mainLooper;
        private static readonly object MainLock = new object();

        /// <summary>Pending messages, ordered by due time and, for equal times, by arrival.</summary>
        private readonly List<Message> _queue = new List<Message>();
        private bool _quitting;

        private Looper()
        {
        }

        public static Looper MainLooper
        {
            get
            {
                lock (MainLock)
                {
                    if (_mainLooper == null)
                    {
                        var main = new Looper();
                        new System.Threading.Thread(() =>
                        {
                            Message msg;
                            while ((msg = main.Next()) != null)
                            {
                                Message due = msg;
                                PhoneHost.PostToUiThread(() => due.Target.DispatchMessage(due));
                            }
                        }) { IsBackground = true, Name = "main looper" }.Start();
                        _mainLooper = main;
                    }
                    return _mainLooper;
                }
            }
        }

        /// <summary>The calling thread's looper, null if it has none.</summary>
        public static Looper MyLooper()
        {
            return _myLooper;
        }

        public static void Prepare()
        {
            if (_myLooper != null)
                throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
            _myLooper = new Looper();
        }

        /// <summary>Called by the phone on its UI thread: that thread's looper is the main looper.</summary>
        public static void PrepareMainLooper()
        {
            _myLooper = MainLooper;
        }

        /// <summary>Runs the calling thread's queue until Quit.</summary>
        public static void Loop()
        {
            Looper me = _myLooper ?? throw new Java.Lang.RuntimeException("No Looper; Looper.prepare() wasn't called on this thread.");
            Message msg;
            while ((msg = me.Next()) != null)
                msg.Target.DispatchMessage(msg);
        }

        public void Quit()
        {
            lock (_queue)
            {
                _quitting = true;
                _queue.Clear();
                Monitor.PulseAll(_queue);
            }
        }

        internal static long Now => Environment.TickCount64;

        internal bool Enqueue(Message msg, long when)
        {
            lock (_queue)
            {
                if (_quitting)
                    return false;
                msg.When = when;
                int index = _queue.FindIndex(m => m.When > when);
                _queue.Insert(index < 0 ? _queue.Count : index, msg);
                Monitor.PulseAll(_queue);
                return true;
            }
        }

        /// <summary>Waits for the first message to fall due and takes it off the queue; null once quit.</summary>
        private Message Next()
        {
            lock (_queue)
            {
                while (true)
                {
                    if (_quitting)
                        return null;
                    if (_queue.Count == 0)
                    {
                        Monitor.Wait(_queue);
                        continue;
                    }
                    long wait = _queue[0].When - Now;
                    if (wait <= 0)
                    {
                        Message msg = _queue[0];
                        _queue.RemoveAt(0);
                        return msg;
                    }
                    Monitor.Wait(_queue, (int)Math.Min(wait, int.MaxValue));
                }
            }
        }
    }
}
