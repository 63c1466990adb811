/*
 * Runs one connection as a small state machine on its own Java thread and fans outgoing data out
 * to a list of channel strategies. Initialize stores the device and manager, resets the state to
 * Connecting and starts the thread. The thread's loop repeatedly runs the current state and raises
 * bluetoothEventConnection with Connected, ConnectionFailed or ConnectionLost. Exit stops that
 * loop and closes every strategy's sockets. A BroadcastReceiver in the same file turns Android
 * Bluetooth broadcast intents into calls on BluetoothInterface.
 */
using Android.Content;
using ShifterApp.Platforms.Android.BluetoothWrapper.states;
using ShifterApp.Platforms.Android.BluetoothWrapper.strategies;
using ShifterApp.Platforms.Utils;
using Shifter.Models;
using Shifter.Tsip;
using Java.Lang;
using Java.Util.Concurrent.Atomic;

namespace ShifterApp.Platforms.Android.BluetoothWrapper
{
    public class BluetoothStateContext
    {
        /// <summary>
        /// Replaced by StartThread on every start, so Exit only clears the flag of the most
        /// recently started thread.
        /// </summary>
        private AtomicBoolean running = new AtomicBoolean(false);
        private const string TAG = "BluetoothStateContext";
        private Java.Lang.Thread stateContextThread;

        /// <summary>
        /// Built once on first access and indexed by the State enum value; the same state objects
        /// are reused across every Initialize.
        /// </summary>
        private List<BaseBluetoothState> _states;
        public IReadOnlyList<BaseBluetoothState> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new List<BaseBluetoothState>();
                    State stateConnecting = State.Connecting;
                    // Insert at the enum value works only while each value is no larger than the
                    // count already inserted. An index beyond the count throws
                    // ArgumentOutOfRangeException, so Connecting, Reading and Writing have to map
                    // to 0, 1 and 2 in this order.
                    _states.Insert((int)stateConnecting, new BluetoothConnectingState(this, stateConnecting));
                    State stateReading = State.Reading;
                    _states.Insert((int)stateReading, new BluetoothReadingState(this, stateReading));
                    State stateWriting = State.Writing;
                    _states.Insert((int)stateWriting, new BluetoothWritingState(this, stateWriting));
                }
                return _states.AsReadOnly();
            }
        }
        
        private BaseBluetoothState currentState;

        /// <summary>
        /// Holds at most one strategy per concrete type, as AddStrategy enforces.
        /// </summary>
        public List<IBluetoothChanelStrategy> Strategies { get; set; } = new List<IBluetoothChanelStrategy>();
        public DeviceModel DeviceModel { get; set; }
        public BTConnectionManager BTConnectionManager { get; set; }

        public void Initialize(DeviceModel device, BTConnectionManager connection)
        {
            DeviceModel = device;
            BTConnectionManager = connection;
            // Every connection attempt starts again from Connecting, whatever state the previous
            // attempt reached.
            SetCurrentState(State.Connecting);
            StartThread();
        }
        
        private void StartThread()
        {
            // Every call starts a new thread with a flag of its own, so a thread from an earlier
            // call that is still running stops once Exit has cleared its flag.
            running = new AtomicBoolean(true);
            stateContextThread = new Java.Lang.Thread(new Runnable(() =>
            {
                Execute();
            }));
            stateContextThread.Start();
        }

        public void SetCurrentState(State state)
        {
            // Relies on the same enum-to-index mapping used when the list was built.
            currentState = States.ElementAt((int)state);
        }
        
        public BaseBluetoothState GetCurrentState()
        {
            return currentState;
        }

        public void Execute()
        {
            // Spins without sleeping: each pass runs Init, Execute and Next on the current state
            // until Exit clears the flag. States are expected to move the context forward through
            // SetCurrentState, usually from Next. The flag is taken once, so a later StartThread
            // does not restart this loop.
            var keepRunning = running;
            while (keepRunning.Get())
            {
                if(currentState != null)
                {
                    // Init and Execute run on every pass of the loop, not only when a state is
                    // entered.
                    var initResult = currentState.Init();
                    var executeResult = currentState.Execute();

                    // Connected is raised on each pass where the connecting state's Execute
                    // returns true; it fires once only if Next then leaves Connecting.
                    if (executeResult && currentState is BluetoothConnectingState)
                    {
                        OnBluetoothEventConnection(BluetoothEvent.Connected, DeviceModel);
                    }
                    
                    // Next may already have moved on, so the state that ran is noted first.
                    var wasConnecting = currentState is BluetoothConnectingState;
                    var nextResult = currentState.Next();
                    // A false result from any of the three steps raises a failure event, but the
                    // loop itself keeps going; it ends only when Exit clears the flag, which the
                    // handlers in BTConnectionManager do through Exit or StopConnectionManager.
                    if (!(initResult && executeResult && nextResult))
                    {
                        // A failure while still connecting is reported as ConnectionFailed; a
                        // failure in any later state is reported as ConnectionLost.
                        if (wasConnecting)
                        {
                            OnBluetoothEventConnection(BluetoothEvent.ConnectionFailed, DeviceModel);
                        }
                        else
                        {
                            OnBluetoothEventConnection(BluetoothEvent.ConnectionLost, DeviceModel);
                        }
                    }
                }
            }
        }
        
        public event BluetoothEventConnectionHandler bluetoothEventConnection;
        public virtual void OnBluetoothEventConnection(BluetoothEvent btEvent, DeviceModel deviceModel)
        {
            // Runs on the state thread, so subscribers are called from that thread, not the UI
            // thread.
            bluetoothEventConnection?.Invoke(this, btEvent, deviceModel);
        }
        
        public void Exit()
        {
            // The loop finishes its current pass before it sees the cleared flag.
            running.Set(false);
            foreach (var strategy in Strategies)
            {
                strategy.CloseSockets();
            }

            if (stateContextThread != null)
            {
                // Dropping the reference neither interrupts nor joins the thread.
                stateContextThread = null;
            }
        }
        
        /// <summary>
        /// Matches the exact runtime type, so a subclass of the requested type is not found.
        /// </summary>
        public IBluetoothChanelStrategy? GetStrategy(Type type)
        {
            return Strategies.FirstOrDefault(x => x.GetType() == type);
        }

        public void AddStrategy(IBluetoothChanelStrategy strategy)
        {
            // A second strategy of a type already present is ignored, and the first one is kept.
            if (Strategies.FirstOrDefault(x => x.GetType() == strategy.GetType()) == null)
            {
                Strategies.Add(strategy);
            }
        }
        
        public void RemoveStrategy(Type type)
        {
            var strategy = Strategies.FirstOrDefault(x => x.GetType() == type);
            if (strategy != null)
            {
                Strategies.Remove(strategy);
            }
        }
        
        /// <summary>
        /// Each strategy receives the same array, in list order.
        /// </summary>
        public void SendRawData(byte[] packet)
        {
            foreach(var strategy in Strategies)
            {
                strategy.SendRawData(packet);
            }
        }

        public void SendPacket(TSIPPacket packet)
        {
            foreach(var strategy in Strategies)
            {
                strategy.SendPacket(packet);
            }
        }
    }

    /// <summary>
    /// Dispatches Android Bluetooth broadcasts by action string to the shared BluetoothInterface
    /// instance.
    /// </summary>
    internal class BluetoothStateReceiver : BroadcastReceiver
    {
        private const string TAG = "BluetoothStateReceiver";

        public override void OnReceive(Context context, Intent? intent)
        {
            FileLoggerImp.Instance.LogAndFlush("OnReceive action " + intent.Action);
            var btInterface = BluetoothInterface.GetInstance();
            switch (intent.Action)
            {
                case "android.bluetooth.device.action.FOUND":
                {
                    var device = (global::Android.Bluetooth.BluetoothDevice)intent.GetParcelableExtra(global::Android.Bluetooth.BluetoothDevice.ExtraDevice);
                    // Devices without a name or address are not reported, though the log line
                    // below still runs for them.
                    if (!string.IsNullOrEmpty(device.Name) && !string.IsNullOrEmpty(device.Address))
                    {
                        var serialNumber = "";
                        // For a name such as "Meter:42", serialNumber becomes "42"; only the text after
                        // the first colon is kept.
                        if (device.Name.Contains(":"))
                        {
                            serialNumber = device.Name.Substring(device.Name.IndexOf(":") + 1);
                        }
                        var deviceModel = new DeviceModel(device.Name ?? "", device.Address ?? "", BluetoothInterface.GetInstance(), serialNumber, DeviceType.BLUETOOTH_DEVICE, false, false);
                        btInterface.BluetoothDeviceFound(deviceModel);
                    }

                    FileLoggerImp.Instance.LogAndFlush("Device Found In Receiver " + device.Name + " Address " + device.Address);
                    break;
                }
                case "android.bluetooth.adapter.action.DISCOVERY_STARTED":
                    btInterface.BluetoothDiscoveryStarted(context);
                    FileLoggerImp.Instance.LogAndFlush("Bluetooth ActionDiscoveryStarted");
                    break;
                case "android.bluetooth.adapter.action.DISCOVERY_FINISHED":
                    btInterface.BluetoothDiscoveryFinished();
                    FileLoggerImp.Instance.LogAndFlush("Bluetooth ActionDiscoveryFinished");
                    break;
                case "android.bluetooth.adapter.action.STATE_CHANGED":
                {
                    // Each extra reads -1 when it is missing from the intent.
                    FileLoggerImp.Instance.LogAndFlush("Bluetooth State changed " + intent.GetIntExtra(global::Android.Bluetooth.BluetoothAdapter.ExtraState, -1) + " Previous State " + intent.GetIntExtra(global::Android.Bluetooth.BluetoothAdapter.ExtraPreviousState, -1));
                    // A disabled adapter shuts the connection manager down before
                    // BluetoothDisabled is called.
                    UpdateConnectionManager(context);
                    if (BluetoothInterface.GetInstance().IsBluetoothEnabled())
                    {
                        btInterface.BluetoothEnabled();
                        break;
                    }

                    btInterface.BluetoothDisabled();
                    break;
                }
                case global::Android.Bluetooth.BluetoothDevice.ActionBondStateChanged:
                    break;
                case global::Android.Bluetooth.BluetoothDevice.ActionAclConnected:
                {
                    var connectedDevice = (global::Android.Bluetooth.BluetoothDevice)intent.GetParcelableExtra(global::Android.Bluetooth.BluetoothDevice.ExtraDevice);
                    var connectedDeviceName = BluetoothInterface.GetInstance().GetConnectedDevice()?.DeviceName;
                    var isValidDevice = true;
                    // The device counts as valid unless both names are known and differ; with no
                    // connected device it is always valid.
                    if (connectedDeviceName != null && connectedDevice != null && !connectedDeviceName.Equals(connectedDevice.Name))
                    {
                        isValidDevice = false;
                    }
                    btInterface.SetFirmwareUpdateStatus(isValidDevice, connectedDevice.Name);
                    break;
                }
                
                case global::Android.Bluetooth.BluetoothDevice.ActionAclDisconnected:
                {
                    var device = (global::Android.Bluetooth.BluetoothDevice)intent.GetParcelableExtra(global::Android.Bluetooth.BluetoothDevice.ExtraDevice);
                    var macAddress = BluetoothInterface.GetInstance().GetConnectedDevice()?.MacAddress;
                    // A disconnect is only reported for the device whose address matches the
                    // connected device's MAC address.
                    if (device != null && macAddress != null && macAddress.Equals(device.Address))
                    {
                        btInterface.BluetoothDeviceDisconnected();
                    }
                    break;
                }
            }
        }
        
        private void UpdateConnectionManager(Context context)
        {
            // Does nothing while Bluetooth is still enabled.
            if (!BluetoothInterface.GetInstance().IsBluetoothEnabled())
            {
                BluetoothInterface.GetInstance().ShutDownConnectionManager();
            }
        }
    }
}
