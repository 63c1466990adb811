// Stand-in for android.bluetooth.BluetoothSocket (Android.Bluetooth.BluetoothSocket): an RFCOMM channel, carried by a
// TCP connection to the host:port the phone's settings give for the device and service UUID. A device's link (ACL) is
// up while one of its channels is open; it going up or down is broadcast, as Android does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Java.Util;

namespace Android.Bluetooth
{
    public sealed class BluetoothSocket : Java.Lang.Object
    {
        /// <summary>Open channels, by which the links are counted; checked every WatchMillis for a peer that closed.</summary>
        private static readonly List<BluetoothSocket> Linked = new List<BluetoothSocket>();
        private const int WatchMillis = 500;
        private static Timer _watch;

        private readonly BluetoothDevice _device;
        private readonly UUID _uuid;
        private readonly object _lock = new object();
        private System.Net.Sockets.Socket _socket;
        private SocketStream _stream;
        private bool _closed;

        internal BluetoothSocket(BluetoothDevice device, UUID uuid)
        {
            _device = device;
            _uuid = uuid;
        }

        public Stream InputStream => _stream;

        public Stream OutputStream => _stream;

        /// <summary>Blocks until connected; throws Java.IO.IOException when the radio is off, the device offers no such
        /// service, or its host refuses.</summary>
        public void Connect()
        {
            BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;
            if (adapter == null || !adapter.IsEnabled)
                throw new Java.IO.IOException("Bluetooth is off");
            string target = BluetoothAdapter.ServiceTarget(_device.Address, _uuid);
            int colon = target?.LastIndexOf(':') ?? -1;
            if (colon < 0 || !int.TryParse(target.Substring(colon + 1), out int port))
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            var socket = new System.Net.Sockets.Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(target.Substring(0, colon).Trim('[', ']'), port);
            }
            catch (SocketException e)
            {
                socket.Dispose();
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1", e);
            }
            lock (_lock)
            {
                if (_closed)
                {
                    socket.Dispose();
                    throw new Java.IO.IOException("socket closed");
                }
                _socket = socket;
                _stream = new SocketStream(this, socket);
            }
            BluetoothAdapter.Bond(_device);
            Link();
        }

        public void Close()
        {
            lock (_lock)
            {
                if (_closed)
                    return;
                _closed = true;
                _socket?.Dispose();
            }
            Unlink(this);
        }

        /// <summary>Drops every open channel, as the radio going off does.</summary>
        internal static void CloseAll()
        {
            BluetoothSocket[] open;
            lock (Linked)
                open = Linked.ToArray();
            foreach (BluetoothSocket socket in open)
                socket.Close();
        }

        private void Link()
        {
            bool first;
            lock (Linked)
            {
                first = !Linked.Any(s => s._device.Equals(_device));
                Linked.Add(this);
                _watch ??= new Timer(_ => Watch(), null, WatchMillis, WatchMillis);
            }
            if (first)
                BluetoothAdapter.Broadcast(BluetoothAdapter.DeviceIntent(BluetoothDevice.ActionAclConnected, _device));
        }

        private static void Unlink(BluetoothSocket socket)
        {
            bool last;
            lock (Linked)
            {
                if (!Linked.Remove(socket))
                    return;
                last = !Linked.Any(s => s._device.Equals(socket._device));
            }
            if (last)
                BluetoothAdapter.Broadcast(BluetoothAdapter.DeviceIntent(BluetoothDevice.ActionAclDisconnected, socket._device));
        }

        /// <summary>A channel whose peer has closed (readable with nothing to read) no longer holds the link up.</summary>
        private static void Watch()
        {
            BluetoothSocket[] open;
            lock (Linked)
                open = Linked.ToArray();
            foreach (BluetoothSocket s in open)
            {
                bool peerClosed;
                try
                {
                    peerClosed = s._socket.Poll(0, SelectMode.SelectRead) && s._socket.Available == 0;
                }
                catch (Exception e) when (e is ObjectDisposedException || e is SocketException)
                {
                    peerClosed = true;
                }
                if (peerClosed)
                    Unlink(s);
            }
        }

        /// <summary>
        /// Both streams of the channel. Failures are Java.IO.IOException, as on the Java side; closing either closes
        /// the socket, as a BluetoothSocket's streams do.
        /// </summary>
        internal sealed class SocketStream : Stream
        {
            private readonly BluetoothSocket _owner;
            private readonly System.Net.Sockets.Socket _socket;

            internal SocketStream(BluetoothSocket owner, System.Net.Sockets.Socket socket)
            {
                _owner = owner;
                _socket = socket;
            }

            /// <summary>What InputStream.available() reports: bytes that can be read without blocking.</summary>
            internal bool DataAvailable => Guard(() => _socket.Available > 0);

            public override bool CanRead => true;

            public override bool CanSeek => false;

            public override bool CanWrite => true;

            public override long Length => throw new NotSupportedException();

            public override long Position
            {
                get => throw new NotSupportedException();
                set => throw new NotSupportedException();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return Guard(() => _socket.Receive(buffer, offset, count, SocketFlags.None));
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                Guard(() => _socket.Send(buffer, offset, count, SocketFlags.None));
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    _owner.Close();
                base.Dispose(disposing);
            }

            private static T Guard<T>(Func<T> operation)
            {
                try
                {
                    return operation();
                }
                catch (ObjectDisposedException)
                {
                    throw new Java.IO.IOException("socket closed");
                }
                catch (SocketException e)
                {
                    throw new Java.IO.IOException(e.SocketErrorCode == SocketError.ConnectionReset ? "Broken pipe" : e.Message, e);
                }
            }
        }
    }
}
