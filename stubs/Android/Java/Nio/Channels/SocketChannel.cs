// Stand-in for java.nio.channels.SocketChannel (Java.Nio.Channels.SocketChannel): a TCP connection of this machine,
// blocking or non-blocking, that a Selector can watch.
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Java.Net;

namespace Java.Nio.Channels
{
    public class SocketChannel : SelectableChannel
    {
        private readonly System.Net.Sockets.Socket _socket = new System.Net.Sockets.Socket(SocketType.Stream, ProtocolType.Tcp);
        private Java.Net.Socket _javaSocket;
        private Task _connecting;
        private volatile bool _connected;

        private SocketChannel()
        {
        }

        public static SocketChannel Open()
        {
            return new SocketChannel();
        }

        public Java.Net.Socket Socket()
        {
            return _javaSocket ??= new Java.Net.Socket(_socket);
        }

        public override Operations ValidOps()
        {
            return Operations.Read | Operations.Write | Operations.Connect;
        }

        public override SelectableChannel ConfigureBlocking(bool block)
        {
            base.ConfigureBlocking(block);
            if (_connected)
                _socket.Blocking = block;
            return this;
        }

        /// <summary>
        /// Starts connecting. A blocking channel waits for the outcome and returns true; a non-blocking one returns
        /// false and the connection is completed by FinishConnect once the selector reports it connectable.
        /// </summary>
        public bool Connect(SocketAddress remote)
        {
            EnsureOpen();
            _connecting = _socket.ConnectAsync(((InetSocketAddress)remote).ToEndPoint());
            _connecting.ContinueWith(t => _ = t.Exception, TaskContinuationOptions.OnlyOnFaulted);
            // Java returns true when a non-blocking connection is made at once, but this stub
            // always returns false here and leaves it to FinishConnect.
            if (!Blocking)
                return false;
            return FinishConnect();
        }

        /// <summary>A failed connection closes the channel and throws.</summary>
        public bool FinishConnect()
        {
            EnsureOpen();
            if (_connected)
                return true;
            // Without an earlier Connect this returns false, where Java throws
            // NoConnectionPendingException.
            if (_connecting == null || (!_connecting.IsCompleted && !Blocking))
                return false;
            try
            {
                _connecting.GetAwaiter().GetResult();
            }
            catch (System.Exception e) when (e is System.Net.Sockets.SocketException || e is ObjectDisposedException)
            {
                Close();
                throw new ConnectException("failed to connect: " + e.Message);
            }
            _socket.Blocking = Blocking;
            _connected = true;
            return true;
        }

        /// <summary>Reads what has arrived into the buffer's remaining space: the count, 0 if nothing, -1 at end of stream.</summary>
        public int Read(ByteBuffer dst)
        {
            EnsureOpen();
            int count = dst.Remaining();
            if (count == 0)
                return 0;
            int n;
            SocketError error;
            try
            {
                n = _socket.Receive(dst.Array, dst.CurrentPosition, count, SocketFlags.None, out error);
            }
            catch (ObjectDisposedException)
            {
                throw new ClosedChannelException();
            }
            if (error == SocketError.WouldBlock)
                return 0;
            if (error != SocketError.Success)
                throw new Java.IO.IOException(error.ToString());
            if (n == 0)
                return -1;
            dst.Advance(n);
            return n;
        }

        /// <summary>Writes as much of the buffer's remaining bytes as the socket takes now.</summary>
        public int Write(ByteBuffer src)
        {
            EnsureOpen();
            int count = src.Remaining();
            if (count == 0)
                return 0;
            int n;
            SocketError error;
            try
            {
                n = _socket.Send(src.Array, src.CurrentPosition, count, SocketFlags.None, out error);
            }
            catch (ObjectDisposedException)
            {
                throw new ClosedChannelException();
            }
            if (error == SocketError.WouldBlock)
                return 0;
            if (error != SocketError.Success)
                throw new Java.IO.IOException(error == SocketError.ConnectionReset || error == SocketError.Shutdown ? "Broken pipe" : error.ToString());
            src.Advance(n);
            return n;
        }

        public void Close()
        {
            if (Closed)
                return;
            Closed = true;
            CancelKeys();
            _socket.Close();
        }

        internal override Operations ReadyOps(Operations interest)
        {
            if (Closed)
                return 0;
            Operations ready = 0;
            try
            {
                if ((interest & Operations.Connect) != 0 && !_connected && _connecting != null && _connecting.IsCompleted)
                    ready |= Operations.Connect;
                if (_connected && (interest & Operations.Read) != 0 && _socket.Poll(0, SelectMode.SelectRead))
                    ready |= Operations.Read;
                if (_connected && (interest & Operations.Write) != 0 && _socket.Poll(0, SelectMode.SelectWrite))
                    ready |= Operations.Write;
            }
            catch (ObjectDisposedException)
            {
                return 0;
            }
            return ready;
        }

        private void EnsureOpen()
        {
            if (Closed)
                throw new ClosedChannelException();
        }
    }
}
