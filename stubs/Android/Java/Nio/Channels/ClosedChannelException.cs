// Stand-in for java.nio.channels.ClosedChannelException (Java.Nio.Channels.ClosedChannelException).
namespace Java.Nio.Channels
{
    public class ClosedChannelException : Java.IO.IOException
    {
        public ClosedChannelException() { }
    }
}
