// Stand-in for Java.Lang.Object, the base of the Java-bound Android types the app uses.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public IntPtr Handle => IntPtr.Zero;

        public virtual void Dispose()
        {
        }
    }
}
