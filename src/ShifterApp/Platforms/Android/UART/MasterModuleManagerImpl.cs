/*
 * Keeps socket connections from this app to a local daemon on SERVER_PORT, reusing one DaemonPort
 * per serial number and port number within each of two lists, normal and spy. A background thread
 * owns the NIO selector. Other threads never register channels themselves; they queue
 * ChangeRequests through PortListener, which the Sniff loop applies before each Select. Sniff then
 * routes ready keys to their DaemonPort through _PortMap. PortReconnector retries unconnected
 * ports on the main looper every five seconds. Stop clears _KeepGoing before waking the selector,
 * so the loop exits instead of selecting again.
 */
using Android.Util;
using Java.IO;
using Java.Lang;
using Java.Nio.Channels;
using Java.Nio.Channels.Spi;
using ShifterApp.Platforms.Utils;
using Thread = System.Threading.Thread;

namespace ShifterApp.Platforms.Android.UART;

internal class MasterModuleManagerImpl
{
    private const string LOG_TAG = "MasterModuleManagerImpl";

    private const int SERVER_PORT = 18120;

    /// <summary>
    /// Read by the Sniff loop and by PortReconnector.Run. Once false, the selector thread exits
    /// after its current pass and the reconnect chain stops rescheduling itself.
    /// </summary>
    private bool _KeepGoing = true;

    private Thread? _SniffingThread;

    private Selector? _Selector;

    private PortReconnector? _Reconnector;

    private DaemonPort.Listener? _PortListener;

    /// <summary>
    /// Guarded by its own lock. It is filled from any thread and drained only by the selector
    /// thread.
    /// </summary>
    private List<DaemonPort.ChangeRequest> _PendingChanges = new List<DaemonPort.ChangeRequest>();

    /// <summary>
    /// Maps each registered channel to its port so that selected keys can be routed. It is touched
    /// only on the selector thread.
    /// </summary>
    private Dictionary<SocketChannel, DaemonPort> _PortMap = new Dictionary<SocketChannel, DaemonPort>();

    private List<DaemonPort> _Ports = new List<DaemonPort>();

    private List<DaemonPort> _SpyPorts = new List<DaemonPort>();

    public MasterModuleManagerImpl()
    {
        try
        {
            // Opened before the thread starts, because Sniff uses the selector right away.
            _Selector = SelectorProvider.Provider().OpenSelector();
        }
        catch (Java.IO.IOException ex)
        {
            Log.Error(LOG_TAG, "Failed to open Selector: " + ex.StackTrace);
            // A selector failure aborts construction, so an instance never exists without a
            // selector.
            throw new IllegalStateException("Failed to construct Selector!");
        }
        _SniffingThread = new Thread(Sniff);
        _SniffingThread.Start();
        _Reconnector = new PortReconnector(this);
        _PortListener = new PortListener(this);
    }

    public void Stop()
    {
        Log.Debug(LOG_TAG, "Stopping master module manager...");
        _KeepGoing = false;
        // Wakeup makes a blocked Select return, so the loop rechecks _KeepGoing and leaves.
        _Selector.Wakeup();
        Disconnect();
        try
        {
            // Blocks the caller until Sniff returns, so Stop must not be called from the selector
            // thread itself.
            _SniffingThread.Join();
        }
        catch (InterruptedException ex)
        {
            FileLoggerImp.Instance.LogAndFlush(ex.StackTrace);
        }

        Log.Debug(LOG_TAG, "Sniffing thread finished.");
    }

    public MasterModuleManager.ModuleAPort Subscribe(string sn, int portNum, MasterModuleManager.IOnNewData callback, bool disableRx)
    {
        DaemonPort daemonPort = null;
        // Lookup and insert happen under one lock, so concurrent calls for the same serial number
        // and port share one DaemonPort.
        lock (_Ports)
        {
            foreach (DaemonPort port in _Ports)
            {
                if (sn.Equals(port.GetSerialNumber()) && portNum == port.GetPortNum())
                {
                    daemonPort = port;
                    break;
                }
            }

            if (daemonPort == null)
            {
                daemonPort = new DaemonPort(_PortListener, sn, portNum, false, SERVER_PORT, _Selector);
                _Ports.Add(daemonPort);
            }
        }

        // Called after the lock is released. PortReconnector.Run takes the same lock on the main
        // thread, which is also where the posted Connect runs.
        if (!_Reconnector.WaitForConnection(daemonPort))
        {
            Log.Warn(LOG_TAG, "subscribe: failed to connect to daemon " + daemonPort.GetTag());
        }
        else
        {
            Log.Debug(LOG_TAG, "subscribe: connected.");
        }

        // Returned even when the connection failed. The port stays in _Ports, so the periodic Run
        // retries it while it reports NeedsConnection.
        return new MasterModuleManager.ModuleAPort(daemonPort, callback, disableRx);
    }

    public MasterModuleManager.ModuleAPort SubscribeSpy(string sn, int portNum, MasterModuleManager.IOnNewData callback)
    {
        DaemonPort daemonPort = null;
        lock (_SpyPorts)
        {
            foreach (DaemonPort spyPort in _SpyPorts)
            {
                if (sn.Equals(spyPort.GetSerialNumber()) && portNum == spyPort.GetPortNum())
                {
                    daemonPort = spyPort;
                    break;
                }
            }

            if (daemonPort == null)
            {
                // Spy ports are kept apart from normal ones, so the same serial number and port
                // can have one DaemonPort in each list. The true argument marks this one as spy.
                daemonPort = new DaemonPort(_PortListener, sn, portNum, true, SERVER_PORT, _Selector);
                _SpyPorts.Add(daemonPort);
            }
        }

        if (!_Reconnector.WaitForConnection(daemonPort))
        {
            Log.Warn(LOG_TAG, "subscribeSpy: failed to connect to daemon " + daemonPort.GetTag());
        }
        else
        {
            Log.Debug(LOG_TAG, "subscribeSpy: connected.");
        }

        // Spy subscriptions never disable receive.
        return new MasterModuleManager.ModuleAPort(daemonPort, callback, false);
    }

    /// <summary>
    /// Runs from Stop on the caller's thread and from Sniff after a Select failure. Clearing the
    /// lists means a later Subscribe builds fresh DaemonPorts. Always returns 0.
    /// </summary>
    private int Disconnect()
    {
        lock (_Ports)
        {
            foreach (DaemonPort port in _Ports)
            {
                port.Disconnect();
            }

            _Ports.Clear();
        }

        lock (_SpyPorts)
        {
            foreach (DaemonPort spyPort in _SpyPorts)
            {
                spyPort.Disconnect();
            }

            _SpyPorts.Clear();
        }

        return 0;
    }

    private void AddPendingChange(DaemonPort.ChangeRequest changeRequest)
    {
        lock (_PendingChanges)
        {
            _PendingChanges.Add(changeRequest);
        }

        // In Java NIO, registering a channel while a Select is in progress on the same selector
        // blocks. Changes are therefore queued, and the selector is woken so it applies them on
        // its own thread.
        _Selector.Wakeup();
    }

    private void WakeSelector()
    {
        _Selector.Wakeup();
    }

    private void Sniff()
    {
        while (_KeepGoing)
        {
            lock (_PendingChanges)
            {
                // Each request is applied once. A request whose port has no channel yet is dropped
                // by the Clear below rather than kept for the next pass.
                foreach (DaemonPort.ChangeRequest pendingChange in _PendingChanges)
                {
                    SocketChannel socketChannel = pendingChange._Port.getSocketChannel();
                    if (socketChannel == null)
                    {
                        continue;
                    }

                    switch (pendingChange._Type)
                    {
                        // Type 2 re-registers a channel already known to the selector with new
                        // interest ops; _PortMap is left as it is. A channel closed in the meantime
                        // is logged and skipped.
                        case DaemonPort.ChangeRequest.CHANGEOPS:
                            try
                            {
                                socketChannel.KeyFor(_Selector);
                                socketChannel.Register(_Selector, pendingChange._Ops);
                            }
                            catch (ClosedChannelException ex)
                            {
                                Log.Warn(LOG_TAG, ex.StackTrace);
                            }

                            break;
                        case DaemonPort.ChangeRequest.REGISTER:
                            try
                            {
                                socketChannel.Register(_Selector, pendingChange._Ops);
                                // The mapping is recorded only after Register succeeds, so a
                                // closed channel never enters _PortMap.
                                _PortMap[socketChannel] = pendingChange._Port;
                            }
                            catch (ClosedChannelException ex)
                            {
                                Log.Warn(LOG_TAG, ex.StackTrace);
                            }

                            break;
                        case DaemonPort.ChangeRequest.DISCONNECT:
                            // Only the routing entry is removed here; the selection key is not
                            // cancelled in this step.
                            _PortMap.Remove(socketChannel);
                            break;
                    }
                }

                _PendingChanges.Clear();
            }

            try
            {
                // Blocks until a registered channel is ready or Wakeup is called.
                _Selector.Select();
            }
            catch (Java.IO.IOException ex)
            {
                Log.Error(LOG_TAG, "sniff: " + ex.StackTrace);
                // On a selector failure every port is dropped, and the loop starts over by
                // applying any queued changes.
                Disconnect();
                continue;
            }

            foreach (SelectionKey selectedKey in _Selector.SelectedKeys())
            {
                // Keys cancelled since the select are skipped.
                if (!selectedKey.IsValid)
                {
                    continue;
                }

                if (!_PortMap.TryGetValue((SocketChannel)selectedKey.Channel(), out var port))
                {
                    Log.Warn(LOG_TAG, "Received a selection event for an unknown Port!!!");
                    continue;
                }

                // Captured before HandleKey runs, so on error the entry removed is the channel the
                // port held when the event arrived. A nonzero result counts as an error; the port
                // itself stays in its list for the reconnector.
                SocketChannel socketChannel = port.getSocketChannel();
                if (port.HandleKey(selectedKey) != 0 && socketChannel != null)
                {
                    Log.Warn(LOG_TAG, port.GetTag() + ": Error while handling port event");
                    _PortMap.Remove(socketChannel);
                }
            }

            // NIO never empties the selected-key set by itself. Without this Clear, the same keys
            // would be handled again on the next pass.
            _Selector.SelectedKeys().Clear();
        }
    }

    /// <summary>
    /// Runs connection attempts on the main thread's Handler, not on the subscribing thread, which
    /// waits for them. Run retries every port that needs a connection every FREQUENCY milliseconds
    /// (5000, i.e. 5 s) while the manager is running.
    /// </summary>
    private class PortReconnector : Java.Lang.Object, IRunnable, IDisposable
    {
        private const long FREQUENCY = 5000L;

        private MasterModuleManagerImpl _MasterModuleMgrImpl;

        /// <summary>
        /// Bound to the main looper, so both the periodic Run and posted Connect calls execute on
        /// the main thread.
        /// </summary>
        private global::Android.OS.Handler _Handler = new global::Android.OS.Handler(global::Android.OS.Looper.MainLooper);

        public new nint Handle => 0;

        /// <summary>
        /// With no outer manager, nothing is scheduled and Run returns at once.
        /// </summary>
        public PortReconnector()
        {
        }

        public PortReconnector(MasterModuleManagerImpl outer)
        {
            _MasterModuleMgrImpl = outer;
            // Starts the periodic chain; each Run schedules the next one.
            _Handler.PostDelayed(this, FREQUENCY);
        }

        public bool WaitForConnection(DaemonPort port)
        {
            // The connect is posted to the main thread, so this method must not be called from the
            // main thread: it would block while waiting for work queued behind it.
            Connect(port);
            return port.WaitForConnection();
        }

        /// <summary>
        /// Connection is posted, not run inline, so the caller's WaitForConnection blocks while the
        /// Handler's thread does the work.
        /// </summary>
        public void Connect(DaemonPort port)
        {
            _Handler.Post(delegate
            {
                if (port.Connect() != 0)
                {
                    Log.Warn(LOG_TAG, "Failed to reconnect port " + port.GetTag());
                }
            });

        }

        public void Run()
        {
            if (_MasterModuleMgrImpl == null)
            {
                return;
            }

            // Ports are collected under the locks and connected after the locks are released, so
            // Subscribe is not held up by a slow Connect.
            List<DaemonPort> portsToConnect = new List<DaemonPort>();
            lock (_MasterModuleMgrImpl._Ports)
            {
                foreach (DaemonPort port in _MasterModuleMgrImpl._Ports)
                {
                    if (port.NeedsConnection())
                    {
                        portsToConnect.Add(port);
                    }
                }
            }

            lock (_MasterModuleMgrImpl._SpyPorts)
            {
                foreach (DaemonPort spyPort in _MasterModuleMgrImpl._SpyPorts)
                {
                    if (spyPort.NeedsConnection())
                    {
                        portsToConnect.Add(spyPort);
                    }
                }
            }

            foreach (DaemonPort port in portsToConnect)
            {
                if (port.Connect() != 0)
                {
                    Log.Warn(LOG_TAG, "Failed to reconnect port " + port.GetTag());
                }
            }

            // After Stop, the chain ends here, though a Run that is already queued still executes
            // once.
            if (_MasterModuleMgrImpl._KeepGoing)
            {
                _Handler.PostDelayed(this, FREQUENCY);
            }
        }

        public new void Dispose()
        {
        }
    }

    private class PortListener : DaemonPort.Listener
    {
        private MasterModuleManagerImpl _MasterModuleMgrImpl;

        public PortListener(MasterModuleManagerImpl outer)
        {
            _MasterModuleMgrImpl = outer;
        }

        public void OnChangeRequest(DaemonPort.ChangeRequest request, bool wake)
        {
            // Queues the request for the selector thread. AddPendingChange itself also calls
            // Wakeup.
            _MasterModuleMgrImpl.AddPendingChange(request);
            if (wake)
            {
                _MasterModuleMgrImpl.WakeSelector();
            }
        }
    }
}
