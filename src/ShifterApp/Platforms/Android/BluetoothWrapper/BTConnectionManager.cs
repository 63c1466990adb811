/*
 * Manages one Bluetooth device connection by running two BluetoothStateContext instances side by
 * side on the same device. The first uses BluetoothChanelStrategy; it carries every outgoing
 * write, and its Connected, ConnectionFailed and ConnectionLost events drive the manager's state.
 * The second uses FlatbuffersChannelStrategy, and its failures only close that second context.
 * Every state change and connection outcome is posted as a message to the Android Handler given to
 * the constructor. ConnectionFailed and ConnectionLost both stop both contexts and clear codec
 * handlers before posting their toast message.
 */
using System.Runtime.CompilerServices;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using ShifterApp.Platforms.Android.BluetoothWrapper.strategies;
using ShifterApp.Platforms.Android.Connection;
using ShifterApp.Platforms.Android.Utils;
using ShifterApp.Platforms.Utils;
using ShifterApp.Translation;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Tsip;

namespace ShifterApp.Platforms.Android.BluetoothWrapper
{
    public class BTConnectionManager : ConnectionManager
    {
        private const string TAG = "BLConnectionManager";

        /// <summary>
        /// Context whose events set the manager's own connection state.
        /// </summary>
        private BluetoothStateContext bluetoothStateContext;
        /// <summary>
        /// Context whose failure or loss stays local and never changes the manager's state.
        /// </summary>
        private BluetoothStateContext coyoBluetoothStateContext;

        public BTConnectionManager(Context context, BTConnectionHandler handler) : base()
        {
            CurrentConnectionState = ConnectionState.CONNECTION_STATE_NONE;
            ConnectionHandler = handler;
            _TsipCodec = new TSIPCodec();

            InitializeBluetoothStateContext();
            InitializeCoyoBluetoothStateContext();
        }

        private void InitializeBluetoothStateContext()
        {
            bluetoothStateContext = new BluetoothStateContext();
            bluetoothStateContext.AddStrategy(new BluetoothChanelStrategy(bluetoothStateContext));
            // Only Connected, ConnectionFailed and ConnectionLost are acted on; any other event
            // value falls through the switch.
            bluetoothStateContext.bluetoothEventConnection += OnAppBluetoothEventConnection;
        }
        
        private void InitializeCoyoBluetoothStateContext()
        {
            coyoBluetoothStateContext = new BluetoothStateContext();
            coyoBluetoothStateContext.AddStrategy(new FlatbuffersChannelStrategy(coyoBluetoothStateContext));
            coyoBluetoothStateContext.bluetoothEventConnection += OnCoyoBluetoothEventConnection;
        }

        private void OnAppBluetoothEventConnection(object sender, BluetoothEvent btEvent, DeviceModel deviceModel)
        {
            switch (btEvent)
            {
                case BluetoothEvent.Connected:
                    // No socket object is passed; Connected only uses the device name.
                    Connected(null, deviceModel);
                    break;
                case BluetoothEvent.ConnectionFailed:
                    ConnectionFailed();
                    break;
                case BluetoothEvent.ConnectionLost:
                    ConnectionLost();
                    break;
            }
        }
        
        private void OnCoyoBluetoothEventConnection(object sender, BluetoothEvent btEvent, DeviceModel deviceModel)
        {
            switch (btEvent)
            {
                case BluetoothEvent.ConnectionFailed:
                    // Closing only this context leaves the first channel and the manager state as
                    // they were.
                    coyoBluetoothStateContext.Exit();
                    break;
                case BluetoothEvent.ConnectionLost:
                    coyoBluetoothStateContext.Exit();
                    break;
            }
        }

        public override TSIPCodec GetTSIPCodec()
        {
            return _TsipCodec;
        }

        /// <summary>
        /// Synchronized locks the instance, so this method, GetState, Connect, Connected and
        /// StopConnectionManager exclude one another. The lock is reentrant, so the nested SetState
        /// calls do not deadlock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void SetState(ConnectionState state)
        {
            FileLoggerImp.Instance.LogAndFlush("setState() " + CurrentConnectionState + " -> " + state);
            CurrentConnectionState = state;
            // The message carries no payload; the new state is only available through GetState.
            var message = ConnectionHandler.ObtainMessage(MESSAGE_STATE_CHANGE);
            ConnectionHandler.SendMessage(message);
        }

        public override void SetConnectionFeature(ConnectionFeature feature)
        {
            SelectedFeature = feature;
        }

        public override ConnectionFeature GetConnectionFeature()
        {
            return SelectedFeature;
        }

        public override global::Android.OS.Handler GetHandler()
        {
            return ConnectionHandler;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public override ConnectionState GetState()
        {
            return CurrentConnectionState;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void Connect(DeviceModel device)
        {
            FileLoggerImp.Instance.LogAndFlush("connect to: " + device);
            // Each Initialize starts a new worker thread. Because Connected takes the same lock, a
            // connection that succeeds at once still waits until CONNECTING is set, so CONNECTED
            // is the state left last.
            bluetoothStateContext.Initialize(device, this);
            coyoBluetoothStateContext.Initialize(device, this);
            SetState(ConnectionState.CONNECTION_STATE_CONNECTING);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void Connected(object sockets, DeviceModel device)
        {
            FileLoggerImp.Instance.LogAndFlush("connected");
            // The device-connected message, with the name under DEVICE_NAME, is posted before the
            // state-change message for CONNECTED.
            var msg = ConnectionHandler.ObtainMessage(MESSAGE_DEVICE_CONNECTED);
            var bundle = new Bundle();
            bundle.PutString(DEVICE_NAME, device.GetDeviceName());
            msg.Data = bundle;
            ConnectionHandler.SendMessage(msg);
            
            SetState(ConnectionState.CONNECTION_STATE_CONNECTED);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void StopConnectionManager()
        {
            FileLoggerImp.Instance.LogAndFlush("stop Connection Manager");
            bluetoothStateContext.Exit();
            coyoBluetoothStateContext.Exit();
            // Handlers registered on the codec do not carry over to the next connection.
            _TsipCodec.RemoveAllHandlers();
            SetState(ConnectionState.CONNECTION_STATE_NONE);
        }

        public override void Write(TSIPPacket packet)
        {
            // Writing while not connected is treated as a lost connection: everything is stopped,
            // the disconnected message is posted and the packet is dropped.
            if (CurrentConnectionState != ConnectionState.CONNECTION_STATE_CONNECTED)
            {
                ConnectionLost();
                return;
            }
            
            bluetoothStateContext.SendPacket(packet);
        }

        public override void Write(byte[] data)
        {
            if (CurrentConnectionState != ConnectionState.CONNECTION_STATE_CONNECTED)
            {
                ConnectionLost();
                return;
            }
            
            bluetoothStateContext.SendRawData(data);
        }

        /// <summary>
        /// Not synchronized itself; the shared lock is taken only inside StopConnectionManager and
        /// SetState.
        /// </summary>
        public override void ConnectionFailed()
        {
            StopConnectionManager();
            var msg = ConnectionHandler.ObtainMessage(MESSAGE_UNABLE_TO_CONNECT);
            var bundle = new Bundle();
            bundle.PutString(TOAST, ResourceLoader.Instance["unable_to_connect_device"]);
            msg.Data = bundle;
            ConnectionHandler.SendMessage(msg);
        }

        public override void ReadTimeout()
        {
            // A read timeout is reported exactly like a lost connection.
            ConnectionLost();
        }

        public override void ConnectionLost()
        {
            StopConnectionManager();
            var msg = ConnectionHandler.ObtainMessage(MESSAGE_DEVICE_DISCONNECTED);
            var bundle = new Bundle();
            bundle.PutString(TOAST, ResourceLoader.Instance["device_connection_lost"]);
            msg.Data = bundle;
            ConnectionHandler.SendMessage(msg);
        }
    }
}
