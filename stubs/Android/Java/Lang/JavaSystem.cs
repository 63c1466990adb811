// Stand-in for java.lang.System (Java.Lang.JavaSystem): the wall clock in milliseconds.
using System;

namespace Java.Lang
{
    public static class JavaSystem
    {
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
