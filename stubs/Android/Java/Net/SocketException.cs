// Stand-in for java.net.SocketException and ConnectException (Java.Net).
namespace Java.Net
{
    public class SocketException : Java.IO.IOException
    {
        public SocketException(string msg) : base(msg) { }
    }

    public class ConnectException : SocketException
    {
        public ConnectException(string msg) : base(msg) { }
    }
}
