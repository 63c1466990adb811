// Stand-in for java.lang.Runnable (Java.Lang.IRunnable) and Xamarin's Java.Lang.Runnable, which wraps an Action.
using System;

namespace Java.Lang
{
    public interface IRunnable : IDisposable
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        private readonly Action _handler;

        public Runnable(Action handler)
        {
            _handler = handler;
        }

        public void Run()
        {
            _handler?.Invoke();
        }
    }
}
