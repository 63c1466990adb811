/*
 * Manages one non-blocking TCP connection to a daemon on the local host for one serial number and
 * port, shared by several subscribers keyed by integer id. Subscribe opens the socket if needed,
 * and Unsubscribe closes it when the last subscriber leaves. A selector loop behind the Listener
 * drives the socket: Connect, Send and Disconnect post ChangeRequests to it, and the loop calls
 * HandleKey, which completes the connect, fans received bytes out to subscribers, or drains queued
 * writes. After connecting, a control packet with flags derived from the subscribers is queued
 * first. Changes to those flags queue another one.
 */
using Android.Util;
using Java.IO;
using IOException = Java.IO.IOException;
using Java.Lang;
using Java.Net;
using Java.Nio;
using Java.Nio.Channels;
using Java.Nio.Channels.Spi;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
            
namespace ShifterApp.Platforms.Android.UART
{
    /**
 * Encapsulates master module connection and associated socket channel.
 */
    public class DaemonPort
    {

        public const string LOG_TAG = "DaemonPort";

        /// <summary>
        /// This is the selector used by the listener's loop. Write and FinishConnection re-register
        /// the channel on it to switch between write and read interest.
        /// </summary>
        private Selector _Selector;
        /// <summary>
        /// This caps how long WaitForConnection blocks for FinishConnection to pulse.
        /// </summary>
        private const int CONNECTION_TIMEOUT = 6000; //unit milliseconds

        private string _Tag;
        private string _SerialNumber;
        private int _PortNum;
        private bool _Spy;
        private Listener _Listener;
        /// <summary>
        /// Subscribers keyed by id, guarded by locking the array itself. Their rx settings drive
        /// the control flags, and their callbacks receive incoming data.
        /// </summary>
        SparseArray<User> _Users = new SparseArray<User>();
        int _SocketPort;
        /// <summary>
        /// A non-null value means Connect has started an attempt, not that the handshake finished.
        /// It is guarded by lock(this), the same monitor the Synchronized methods take.
        /// </summary>
        SocketChannel _SocketChannel;
        /// <summary>
        /// A FIFO of buffers to send, guarded by its own lock. Write removes a buffer only once it
        /// is fully written.
        /// </summary>
        List<ByteBuffer> _PendingWrites = new List<ByteBuffer>();
        /// <summary>
        /// This buffer is reused for every read, so one Recv delivers at most 512 bytes.
        /// </summary>
        ByteBuffer _ReadBuffer = ByteBuffer.Allocate(512);


    public DaemonPort(Listener listener, string sn,
            int portNum, bool spy, int socketPort, Selector aSelector)
        {
            // The port letter is 'c' plus portNum, so port 0 gives "-portc" and port 1 gives
            // "-portd".
            _Tag = "daemon-<" + sn + ">-port" + ((char)('c' + portNum));
            _SerialNumber = sn;
            _PortNum = portNum;
            _Spy = spy;
            _Listener = listener;
            _SocketPort = socketPort;
            _Selector = aSelector;
        }

        public string GetSerialNumber()
        {
            return _SerialNumber;
        }

        public string GetTag()
        {
            return _Tag;
        }

        public int GetPortNum()
        {
            return _PortNum;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool IsConnected()
        {
            return (_SocketChannel != null);
        }

        /// <summary>
        /// An unknown id reports false rather than failing.
        /// </summary>
        public bool IsRxDisabled(int id)
        {
            lock (_Users)
            {
                User user = _Users.Get(id);
                if (user == null)
                {
                    return false;
                }
                return user.IsRxDisabled();
            }
        }

        /// <summary>
        /// User objects are replaced rather than modified. A control packet is queued only when the
        /// setting actually changes, with the flags computed inside the lock and the send done
        /// outside it.
        /// </summary>
        public void DisableRx(int id, bool disable)
        {
            User user2add = null;
            int flags = 0;
            lock (_Users)
            {
                User old = _Users.Get(id);
                if (old == null)
                {
                    return;
                }
                if (old.IsRxDisabled() != disable)
                {
                    user2add = new User(id, old.GetCallback(), disable);
                    _Users.Put(id, user2add);
                    flags = GenerateFlags();
                }
            }
            if (user2add != null)
            {
                SendControlPacket(_SerialNumber, _PortNum, flags);
            }
        }

        public bool IsSubscribed()
        {
            lock (_Users)
            {
                return _Users.Size() > 0;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool NeedsConnection()
        {
            return (IsSubscribed() && (_SocketChannel == null));
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public SocketChannel getSocketChannel()
        {
            return _SocketChannel;
        }

        /// <summary>
        /// Each call handles one readiness state, checked in the order connect, read, write. It
        /// returns -1 when none is set or when the handler fails.
        /// </summary>
        public int HandleKey(SelectionKey key)
        {
            // maybe the finish has already been completed by the
            // calling app thread.
            if (key.IsConnectable)
            {
                return FinishConnection(key);
            }
            if (key.IsReadable)
            {
                return Recv(key);
            }
            if (key.IsWritable)
            {
                return Write(key);
            }
            return -1;
        }

        /// <summary>
        /// Returns true at once when Connect has already stored a channel. Otherwise it waits up to
        /// CONNECTION_TIMEOUT for FinishConnection's PulseAll and then rechecks.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool WaitForConnection()
        {
            if (_SocketChannel != null) { return true; }
            try
            {
                // Waiting releases the monitor on this, which lets FinishConnection take it to
                // pulse.
                System.Threading.Monitor.Wait(this, CONNECTION_TIMEOUT);
            }
            catch (InterruptedException e)
            {
                ShifterApp.Platforms.Utils.FileLoggerImp.Instance.LogAndFlush(e.StackTrace);
            }
            return (_SocketChannel != null);
        }

        /// <summary>
        /// Callers hold the _Users lock. The spy bit follows _Spy, and DISABLE_RX stays set only
        /// when every user has rx disabled, so with no users it is set. One user with rx enabled
        /// clears it.
        /// </summary>
        private int GenerateFlags()
        {
            int flags = _Spy ? SocketUartPacket.PKT_CONTROL_FLAG_SPY : 0;
            flags |= SocketUartPacket.PKT_CONTROL_FLAG_DISABLE_RX;
            for (int i = 0; i < _Users.Size(); ++i)
            {
                if (!_Users.ValueAt(i).IsRxDisabled())
                {
                    flags = flags & (~SocketUartPacket.PKT_CONTROL_FLAG_DISABLE_RX);
                    break;
                }
            }
            return flags;
        }
        /// <summary>
        /// Flags are computed before and after the insert under one lock. If they differ on a live
        /// connection, a new control packet is queued; otherwise Connect runs, which returns 0 at
        /// once if a channel exists. A repeated id replaces the earlier user.
        /// </summary>
        public int Subscribe(int id, MasterModuleManager.IOnNewData callback, bool disableRx)
        {
            User user = new User(id, callback, disableRx);
            int oldFlags = 0;
            int newFlags = 0;
            lock (_Users)
            {
                oldFlags = GenerateFlags();
                _Users.Put(id, user);
                newFlags = GenerateFlags();
            }
            if (oldFlags != newFlags && IsConnected())
            {
                return SendControlPacket(_SerialNumber, _PortNum, newFlags);
            }
            return Connect();
        }

        public int Send(byte[] data)
        {
            return Send(ByteBuffer.Wrap(data), true);
        }
        public int Send(ByteBuffer data)
        {
            return Send(data, true);
        }
        /// <summary>
        /// Spy ports never send data, only their control packets (wrap unset). With wrap set, a data
        /// header sized from the buffer capacity is queued before the data; both are queued under one
        /// lock so they stay adjacent.
        /// </summary>
        public int Send(ByteBuffer data, bool wrap)
        {
            if (_Spy && wrap)
            {
                return -1;
            }
            if (getSocketChannel() == null)
            {
                Log.Error(LOG_TAG, _Tag + ".send: Attempting to send data, but not connected to daemon...\n");
                return -1;
            }
            ByteBuffer encoded = null;
            if (wrap)
            {
                // The header length comes from the buffer's capacity, cast to short, not from its
                // position or limit.
                encoded = SocketUartPacket.EncodeData((short)(data.Capacity()));
            }
            lock (_PendingWrites)
            {
                if (wrap)
                {
                    // Resetting position and limit makes the whole buffer go out, whatever state
                    // the caller left it in.
                    encoded.Position(0);
                    encoded.Limit(encoded.Capacity());
                    _PendingWrites.Add(encoded);
                }
                data.Position(0);
                data.Limit(data.Capacity());
                _PendingWrites.Add(data);
            }
            // The selector is woken so that the write interest takes effect without waiting for
            // other activity.
            _Listener.OnChangeRequest(new ChangeRequest(this, ChangeRequest.CHANGEOPS, Operations.Write), true);
            return 0;
        }

        /// <summary>
        /// Removing an unknown id is harmless. Only removing the last subscriber tears down the
        /// connection.
        /// </summary>
        public int Unsubscribe(int id)
        {
            bool hasSubscribers;
            lock (_Users)
            {
                _Users.Remove(id);
                hasSubscribers = _Users.Size() > 0;
            }
            if (hasSubscribers)
            {
                return 0;
            }
            return Disconnect();
        }
        /// <summary>
        /// The non-blocking connect returns before the handshake ends. Completion arrives later
        /// through HandleKey and FinishConnection, after the listener registers the channel for
        /// connect events.
        /// </summary>
        public int Connect()
        {
            if (IsConnected())
            {
                return 0;
            }
            SocketChannel socketChannel = null;
            try
            {
                socketChannel = SocketChannel.Open();
                socketChannel.ConfigureBlocking(false);
                InetSocketAddress socketAddr =
                        new InetSocketAddress(InetAddress.LocalHost, _SocketPort);
                socketChannel.Connect(socketAddr);
            }
            catch (IOException e)
            {
                Log.Error(LOG_TAG, _Tag + ".connect: failed to get host 'localhost' (e=" + e.StackTrace + ").\n");
                // The channel is closed on failure so no half-open socket is left behind, and
                // _SocketChannel stays null.
                socketChannel?.Close();
                return -1;
            }

            try
            {
                // Disabling Nagle only lowers latency, so a failure here is logged as a warning
                // and the connection carries on.
                socketChannel.Socket().TcpNoDelay = true;
            }
            catch (SocketException e)
            {
                Log.Warn(LOG_TAG, _Tag + ".connect: failed to disable naggle (e=" + e.StackTrace + ").\n");
            }
            lock (this)
            {
                _SocketChannel = socketChannel;
                _SocketChannel.ValidOps();
            }
            // A REGISTER request asks the listener's loop to add this channel for connect
            // readiness.
            _Listener.OnChangeRequest(new ChangeRequest(this,
            ChangeRequest.REGISTER, Operations.Connect), false);
            return 0;
        }
        /// <summary>
        /// Swapping the field under the lock makes concurrent calls close the channel only once.
        /// Queued writes are dropped, so a later connection starts with its control packet.
        /// </summary>
        public int Disconnect()
        {
            SocketChannel socketChannel;
            lock (this)
            {
                socketChannel = _SocketChannel;
                _SocketChannel = null;
            }
            lock (_PendingWrites)
            {
                _PendingWrites.Clear();
            }
            if (socketChannel == null)
            {
                return 0;
            }
            try
            {
                socketChannel.Close();
            }
            catch (IOException e)
            {
                Log.Error(LOG_TAG, _Tag + ".disconnect: Close failed (e=" + e.StackTrace + "\n");
                return -1;
            }
            // The DISCONNECT request is posted only after a channel was actually closed without
            // error.
            _Listener.OnChangeRequest(new ChangeRequest(this,
                ChangeRequest.DISCONNECT, 0), false);
            return 0;
        }
        /// <summary>
        /// Drains the queue in order. A partial write leaves that buffer at the head with its
        /// position advanced and stops, so the next writable event resumes it. Once the queue is
        /// empty, the channel is re-registered for reads only.
        /// </summary>
        private int Write(SelectionKey key)
        {
            SocketChannel socketChannel = (SocketChannel)key.Channel();
            lock (_PendingWrites)
            {
                while (_PendingWrites.Count != 0)
                {
                    //
                    // pop off from the queue
                    //
                    ByteBuffer data = _PendingWrites[0];
                    try
                    {
                        socketChannel.Write(data);
                    }
                    catch (IOException e)
                    {
                        Log.Error(LOG_TAG, _Tag + ".write: Close failed (e=" + e.StackTrace + "\n");
                        // Disconnect takes the _PendingWrites lock again from inside this one. C#
                        // locks are reentrant, so it clears the queue without deadlock.
                        key.Cancel();
                        Disconnect();
                        return -1;
                    }
                    if (data.Remaining() > 0)
                    {
                        break;
                    }
                    _PendingWrites.RemoveAt(0);
                }
                if (_PendingWrites.Count == 0)
                {
                    socketChannel.Register(_Selector, (Operations)SelectionKey.OpRead);
                }
            }
            return 0;
        }
        /// <summary>
        /// Reads once into the shared buffer. A count of -1 means the peer closed. Otherwise the
        /// bytes read are copied by absolute index into a new array and handed to every subscriber.
        /// </summary>
        private int Recv(SelectionKey key)
        {
            SocketChannel socketChannel = (SocketChannel)key.Channel();
            _ReadBuffer.Clear();
            int numRead = 0;
            try
            {
                numRead = socketChannel.Read(_ReadBuffer);
            }
            catch (Java.Lang.Exception e)
            {
                Log.Error(LOG_TAG, _Tag + ".recv: " + e.StackTrace);
                key.Cancel();
                Disconnect();
                return -1;
            }
            // A read of -1 comes from an orderly remote shutdown, as opposed to an exception.
            if (numRead == -1)
            {
                // someone closed the socket
                Log.Error(LOG_TAG, _Tag + ".recv: Remote connection shutdown.");
                key.Cancel();
                Disconnect();
                return -1;
            }
            _ReadBuffer.Position(0);
            var data = new byte[numRead];
            for (int i = 0; i < numRead; i++)
            {
                data[i] = (byte)_ReadBuffer.Get(i);
            }
            onNewData(data);
            return 0;
        }

        /// <summary>
        /// Passing wrap as false skips the data header and the spy refusal, so spy ports can still
        /// send their control packet.
        /// </summary>
        private int SendControlPacket(string sn, int portNum, int flags)
        {
            return Send(SocketUartPacket.EncodeControl(sn, portNum, flags), false);
        }

        /// <summary>
        /// On failure the channel is closed and cleared as in Disconnect, and waiters in
        /// WaitForConnection time out rather than wake.
        /// </summary>
        private int FinishConnection(SelectionKey key)
        {
            Log.Debug(LOG_TAG, _Tag + ".finishConnection");
            SocketChannel socketChannel = (SocketChannel)key.Channel();
            try
            {
                socketChannel.FinishConnect();
            }
            catch (IOException e)
            {
                Log.Error(LOG_TAG, _Tag + ".finishConnection: " + e.StackTrace);
                key.Cancel();
                Disconnect();
                return -1;
            }
            //
            // At this point the socket is registered to the selector so we need
            // to register for write events, too.
            socketChannel.Register(_Selector, Operations.Write);
            //
            // Register for new subscribers.
            int flags = 0;
            lock (_Users)
            {
                flags = GenerateFlags();
            }
            // The control packet must be queued before waiters are woken, so it goes out ahead of
            // any data they send afterwards.
            if (SendControlPacket(_SerialNumber, _PortNum, flags) < 0)
            {
                Log.Error(LOG_TAG, _Tag + ".finishConnection: failed while sending control packet!");
                Disconnect();
                return -1;
            }
            lock (this)
            {
                // This wakes every thread blocked in WaitForConnection.
                System.Threading.Monitor.PulseAll(this);
            }
            return 0;
        }

        /// <summary>
        /// Callbacks run on the selector thread while the _Users lock is held, so each one delays
        /// delivery to the rest.
        /// </summary>
        private void onNewData(byte[] data)
        {
            lock (_Users)
            {
                for (int i = 0; i < _Users.Size(); ++i)
                {
                    _Users.ValueAt(i).OnNewData(data);
                }
            }
        }

        /******************************************************************/
        public class ChangeRequest
        {
            public const int REGISTER = 1;
            public const int CHANGEOPS = 2;
            public const int DISCONNECT = 3;

            public DaemonPort _Port;
            public int _Type;
            public Operations _Ops;

            public ChangeRequest(DaemonPort port, int type, Operations ops)
            {
                _Port = port;
                _Type = type;
                _Ops = ops;
            }
        }
        /**
         * class for assisting in multiplexing client modules
         */
        public class User
        {
            private int _Id;
            private bool _DisableRx;
            private MasterModuleManager.IOnNewData _Callback;

            public User(int id, MasterModuleManager.IOnNewData callback, bool disableRx)
            {
                _Id = id;
                _DisableRx = disableRx;
                _Callback = callback;
            }

            public int GetId()
            {
                return _Id;
            }

            public bool IsRxDisabled()
            {
                return _DisableRx;
            }

            public MasterModuleManager.IOnNewData GetCallback()
            {
                return _Callback;
            }

            /// <summary>
            /// Data is dropped for users with rx disabled or without a callback.
            /// </summary>
            public void OnNewData(byte[] data)
            {
                if (_Callback != null && !_DisableRx)
                {
                    _Callback.OnNewData(data);
                }
            }

            /// <summary>
            /// Two users are equal only with the same id, the same rx setting and the same callback
            /// reference.
            /// </summary>
            public  bool Equals(User user)
            {
                return (user != null && (_Id == user._Id) &&
                    (_DisableRx == user._DisableRx) &&
                        (_Callback == user._Callback));
            }

            public override bool Equals(object obj)
            {
                var other = obj as User;
                return other != null && Equals(other);
            }

            public override int GetHashCode()
            {
                // For example, id 1 with rx disabled and a null callback gives 37 * (1 + 53 * (3 +
                // 71 * 7)) = 37 * 26501 = 980537.
                return 37 * (_Id + 53 * ((_DisableRx ? 3 : 5) + 71 * (_Callback != null ? _Callback.GetHashCode() : 7)));
            }
        }

        /// <summary>
        /// Implemented by the owner of the selector loop. The wakeSelector argument says whether
        /// the loop must be interrupted to apply the request promptly.
        /// </summary>
        public interface Listener
        {
            public void OnChangeRequest(ChangeRequest request, bool wakeSelector);
        }

    }
}
