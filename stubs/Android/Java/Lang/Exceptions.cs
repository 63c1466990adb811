// Stand-in for the java.lang exception types (Java.Lang.Throwable and its subclasses) the app throws and catches.
namespace Java.Lang
{
    public class Throwable : System.Exception
    {
        public Throwable() { }

        public Throwable(string message) : base(message) { }

        /// <summary>
        /// Any .NET exception is accepted as the cause here, while the Xamarin binding takes only a
        /// Java.Lang.Throwable.
        /// </summary>
        public Throwable(string message, System.Exception cause) : base(message, cause) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }

        public Exception(string message) : base(message) { }

        public Exception(string message, System.Exception cause) : base(message, cause) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }

        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class InterruptedException : Exception
    {
        public InterruptedException() { }
    }
}
