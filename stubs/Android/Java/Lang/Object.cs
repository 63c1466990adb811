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

        /// <summary>A .NET string passed where a Java object is taken becomes a java.lang.String.</summary>
        public static implicit operator Object(string value)
        {
            return value == null ? null : new String(value);
        }

        /// <summary>A Java object taken as a .NET string: its text.</summary>
        public static explicit operator string(Object value)
        {
            return value?.ToString();
        }
    }
}
