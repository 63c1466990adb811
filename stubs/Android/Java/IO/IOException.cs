// Stand-in for java.io.IOException (Java.IO.IOException).
namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException() { }

        public IOException(string message) : base(message) { }

        /// <summary>
        /// Accepts any .NET exception as the cause; the Xamarin binding's cause must be a
        /// Throwable.
        /// </summary>
        public IOException(string message, System.Exception cause) : base(message, cause) { }
    }
}
