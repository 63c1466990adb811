// Stand-in for java.net.Socket (Java.Net.Socket): the socket under a SocketChannel, for its options.
namespace Java.Net
{
    public class Socket : Java.Lang.Object
    {
        private readonly System.Net.Sockets.Socket _socket;

        internal Socket(System.Net.Sockets.Socket socket)
        {
            _socket = socket;
        }

        public virtual bool TcpNoDelay
        {
            // On a closed socket this getter lets .NET's ObjectDisposedException through, unlike
            // Java, which throws SocketException.
            get => _socket.NoDelay;
            set
            {
                try
                {
                    _socket.NoDelay = value;
                }
                catch (System.Exception e) when (e is System.Net.Sockets.SocketException || e is System.ObjectDisposedException)
                {
                    throw new SocketException(e.Message);
                }
            }
        }
    }
}
