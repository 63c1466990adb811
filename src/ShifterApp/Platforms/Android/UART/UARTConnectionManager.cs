/*
 * Manages a link to devices attached over UART: it lists them from a content provider, connects
 * through MasterModuleManager and moves TSIP data over the link. ConnectDevice posts CONNECT to a
 * NetworkHandler on a background HandlerThread. That handler sets the state to CONNECTING, opens
 * the module manager and subscribes a port for the device serial. It then checks the result on the
 * main thread and either marks the link CONNECTED or alerts the user and tears it down. Once
 * connected, Write sends bytes and queues a read-timeout message, and OnNewData decodes incoming
 * bytes on the main thread. Every state change and event reaches the UI as a message on
 * ConnectionHandler.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Tsip;
using Shifter.Util;
using ShifterApp.Platforms.Android.Connection;
using ShifterApp.Platforms.Utils;
using ShifterApp.Translation;
using Application = Android.App.Application;
using Build = Android.OS.Build;
using Device = Microsoft.Maui.Controls.Device;
using Message = Android.OS.Message;

namespace ShifterApp.Platforms.Android.UART
{
    internal class UARTConnectionManager : ConnectionManager, MasterModuleManager.IOnNewData
    {
        private const string TAG = "UARTConnectionManager";

        private MasterModuleManager _MasterModuleManager;
        /// <summary>
        /// Port from Subscribe. It is null before a connect and when subscription fails, and both
        /// Write overloads do nothing while it is null.
        /// </summary>
        private MasterModuleManager.ModuleAPort _ModuleAPort;
        /// <summary>
        /// Started in the constructor. Its Looper drives NetworkHandler, so opening the module
        /// manager runs off the main thread.
        /// </summary>
        private HandlerThread _HandlerThread;
        private NetworkHandler _NetworkHandler;


        private const int CONNECT = 0;
        /// <summary>
        /// Set by StopConnectionManager and cleared by Connect. SendConnectionResult reads it.
        /// </summary>
        private bool DropConnection = false;
        /// <summary>
        /// Added to TIMEOUT_VALUE to get the delay for the read-timeout message, in milliseconds.
        /// For example, a TIMEOUT_VALUE of 5000 gives 5300 ms.
        /// </summary>
        private const int TIMEOUT_OFFSET = 300;
        /// <summary>
        /// One shared group that GetUARTDevices clears and refills, so a group returned earlier
        /// changes on the next scan.
        /// </summary>
        private DeviceGroup UARTDevices = null;
        public UARTConnectionManager(Context context, UARTConnectionHandler handler)
        {
            // Starts idle. Nothing connects until ConnectDevice is called.
            CurrentConnectionState = ConnectionState.CONNECTION_STATE_NONE;
            ConnectionHandler = handler;
            _TsipCodec = new TSIPCodec();

            _HandlerThread = new HandlerThread("UARTConnectionThread");
            _HandlerThread.Start();
            UARTDevices = new DeviceGroup("UART " + ResourceLoader.Instance["devices"]);
        }

        public override TSIPCodec GetTSIPCodec()
        {
            return _TsipCodec;
        }

        public override Handler GetHandler()
        {
            return ConnectionHandler;
        }

        /// <summary>
        /// Synchronized on the instance, like GetState and the connect and stop methods. The state
        /// is updated before MESSAGE_STATE_CHANGE is posted, so a handler calling GetState sees the
        /// new value.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void SetState(ConnectionState state)
        {
            FileLoggerImp.Instance.LogAndFlush("setState() " + CurrentConnectionState.ToString() + " -> " + state.ToString());
            CurrentConnectionState = state;
            ConnectionHandler.SendEmptyMessage(MESSAGE_STATE_CHANGE);
        }

        public override ConnectionFeature GetConnectionFeature()
        {
            return SelectedFeature;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public override ConnectionState GetState()
        {
            return CurrentConnectionState;
        }

        /// <summary>
        /// Only marks the link as CONNECTING. The actual open happens in NetworkHandler, which
        /// calls this on the handler thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void Connect(DeviceModel device)
        {
            FileLoggerImp.Instance.LogAndFlush("connecting .... UART");
            DropConnection = false;
            SetState(ConnectionState.CONNECTION_STATE_CONNECTING);
        }

        /// <summary>
        /// Queues MESSAGE_DEVICE_CONNECTED before the state-change message, so the handler receives
        /// them in that order. Both arguments are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void Connected(object socket, DeviceModel device)
        {
            FileLoggerImp.Instance.LogAndFlush("connected .... UART");
            ConnectionHandler.SendEmptyMessage(MESSAGE_DEVICE_CONNECTED);
            SetState(ConnectionState.CONNECTION_STATE_CONNECTED);
        }

        /// <summary>
        /// Tear-down order: block further results, close the module manager, detach codec handlers,
        /// and only then report NONE.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void StopConnectionManager()
        {
            FileLoggerImp.Instance.LogAndFlush("stop Connection Manager");
            DropConnection = true;
            QuitMessageQueue();
            _TsipCodec.RemoveAllHandlers();
            SetState(ConnectionState.CONNECTION_STATE_NONE);
        }

        /// <summary>
        /// Silently drops the packet unless the link is CONNECTED and a port exists. Each send
        /// queues a MESSAGE_WRITE and a delayed MESSAGE_READ_TIMEOUT.
        /// </summary>
        public override void Write(TSIPPacket packet)
        {
            if (CurrentConnectionState != ConnectionState.CONNECTION_STATE_CONNECTED)
                return;

            if (_ModuleAPort == null)
                return;

            _ModuleAPort.Send(_TsipCodec.Encode(packet));

            ConnectionHandler.SendEmptyMessage(MESSAGE_WRITE);
            ConnectionHandler.SendEmptyMessageDelayed(MESSAGE_READ_TIMEOUT, TIMEOUT_VALUE + TIMEOUT_OFFSET);
        }

        /// <summary>
        /// Same as the packet overload, but it sends the bytes as given, without TSIP encoding.
        /// </summary>
        public override void Write(byte[] data)
        {
            if (CurrentConnectionState != ConnectionState.CONNECTION_STATE_CONNECTED)
                return;

            if (_ModuleAPort == null)
                return;

            _ModuleAPort.Send(data);

            ConnectionHandler.SendEmptyMessage(MESSAGE_WRITE);
            ConnectionHandler.SendEmptyMessageDelayed(MESSAGE_READ_TIMEOUT, TIMEOUT_VALUE + TIMEOUT_OFFSET);
        }

        /// <summary>
        /// Each provider row becomes one device. A null serial is stored as an empty string in both
        /// serial slots, and a type with no known name gets an empty name. A Java exception is
        /// logged and whatever rows were read before it are returned.
        /// </summary>
        public DeviceGroup GetUARTDevices()
        {
            ICursor cursor = null;
            Context context = Application.Context;
            UARTDevices.Clear();

            try
            {
                cursor = context.ContentResolver.Query(PeripheralsProviderContract.URI_DEVICES(), null, null, null, null);


                // MoveToFirst is false on an empty result, which leaves the group empty.
                if (cursor != null && cursor.MoveToFirst())
                {
                    do
                    {
                        string serialNumber = cursor.GetString(cursor.GetColumnIndex("serialNumber"));
                        string deviceType = cursor.GetString(cursor.GetColumnIndex("type"));
                        string deviceName = GetDeviceNameFromType(deviceType);


                        DeviceModel device = new DeviceModel(deviceName, serialNumber == null ? "" : serialNumber, UARTInterface.GetInstance(), serialNumber == null ? "" : serialNumber,
                                                             DeviceType.UART_DEVICE);

                        UARTDevices.Add(device);

                        FileLoggerImp.Instance.LogAndFlush(" ------ Device Data ------ Name : " + deviceName + " Serial : " + serialNumber + " Device Type " + deviceType);
                    }
                    while (cursor.MoveToNext());
                }
            }
            catch (Java.Lang.Exception e)
            {
                Log.Error(TAG, e.StackTrace);
            }
            finally
            {
                cursor?.Close();
            }

            return UARTDevices;
        }

        /// <summary>
        /// Callback from the subscribed port. MESSAGE_READ is posted right away, and decoding of
        /// the whole buffer runs on the main thread, so codec handlers fire there.
        /// </summary>
        public void OnNewData(byte[] data)
        {
            ConnectionHandler.SendEmptyMessage(MESSAGE_READ);

            Device.BeginInvokeOnMainThread(() =>
            {
                _TsipCodec.Decode(data, 0, data.Length);
            });
        }

        public override void SetConnectionFeature(ConnectionFeature connectionFeature)
        {
            SelectedFeature = connectionFeature;
        }

        /// <summary>
        /// Runs on the main thread. It returns true only for a non-empty serial and a port that
        /// exists and reports valid. On failure it alerts the user and calls ConnectionLost, which
        /// stops the manager.
        /// </summary>
        bool ConnectionTaskCompleted(string deviceSerial)
        {
            // Success needs a non-empty serial and a port whose subscription succeeded.
            bool isConnected = deviceSerial != null && deviceSerial.Length > 0 && _ModuleAPort != null && _ModuleAPort.IsValid();

            SendConnectionResult(isConnected);

            if (!isConnected)
            {
                // An empty serial means the device was not found; otherwise the port failed.
                if ((deviceSerial == null || deviceSerial.Length == 0))
                {
                    AlertUtil.Instance.DisplayAlert(CommonUtil.Instance.GetString("error"),
                                                     CommonUtil.Instance.GetString("device_not_found_kindly_check_the_device_connection"), CommonUtil.Instance.GetString("Ok"));
                }
                else
                {
                    AlertUtil.Instance.DisplayAlert(CommonUtil.Instance.GetString("error"),
                                                 CommonUtil.Instance.GetString("unable_to_connect_kindly_check_piq_running"), CommonUtil.Instance.GetString("Ok"));
                }
                // Stops the manager (state NONE) and tells the page that no link exists.
                ConnectionLost();
            }
            return isConnected;
        }

        void SendConnectionResult(bool isConnected)
        {
            if (DropConnection)
                return;
        }

        /// <summary>
        /// Creates NetworkHandler on the background looper once and reuses it for later connects.
        /// The device is stored before CONNECT is posted, so this returns at once and the connect
        /// runs asynchronously.
        /// </summary>
        public void ConnectUARTDevice(DeviceModel uartDevice)
        {
            SendConnectionResult(false);

            if (_NetworkHandler == null)
                _NetworkHandler = new NetworkHandler(this, _HandlerThread.Looper);


            _NetworkHandler.SetUartDevice(uartDevice);
            _NetworkHandler.SendEmptyMessage(CONNECT);
        }

        public void ConnectDevice(DeviceModel uartDevice)
        {
            ConnectUARTDevice(uartDevice);
        }

        /// <summary>
        /// A read timeout is handled the same way as a lost link.
        /// </summary>
        public override void ReadTimeout()
        {
            ConnectionLost();
        }

        /// <summary>
        /// Stops the manager, then sends MESSAGE_UNABLE_TO_CONNECT with localized text under the
        /// TOAST key.
        /// </summary>
        public override void ConnectionFailed()
        {
            StopConnectionManager();
            Message msg = ConnectionHandler.ObtainMessage(MESSAGE_UNABLE_TO_CONNECT);
            Bundle bundle = new Bundle();
            bundle.PutString(TOAST, CommonUtil.Instance.GetString("unable_to_connect_device"));
            msg.Data = bundle;
            ConnectionHandler.SendMessage(msg);
        }

        /// <summary>
        /// Stops the manager first, then sends MESSAGE_DEVICE_DISCONNECTED with localized text
        /// under the TOAST key.
        /// </summary>
        public override void ConnectionLost()
        {
            StopConnectionManager();
            Message msg = ConnectionHandler.ObtainMessage(MESSAGE_DEVICE_DISCONNECTED);
            Bundle bundle = new Bundle();
            bundle.PutString(TOAST, CommonUtil.Instance.GetString("device_connection_lost"));
            msg.Data = bundle;
            ConnectionHandler.SendMessage(msg);
        }

        public void QuitMessageQueue()
        {
            Log.Info(TAG, "----------- UART device disconnected");

            // Called on the MasterModuleManager type itself, not on the stored instance.
            MasterModuleManager.Close();
        }

        /// <summary>
        /// Maps a provider type string to a display name by testing branches from top to bottom, so
        /// the first match wins. Most branches need an exact match. Two use Contains, so any type
        /// holding that substring matches, and several also accept a second literal spelling.
        /// </summary>
        private string GetDeviceNameFromType(string deviceType)
        {
            if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_CERES))
            {
                return "NAVCONTROLLER II";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_SITO))
            {
                return "NAVCONTROLLER III";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_SHIFTER_DEMETER))
            {
                return "NAV-900 AutoGuidance";
            }
            else if (deviceType.Contains(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_MANATEE) || deviceType.Equals("module-a"))
            {
                return "TM-200";
            }
            else if (deviceType.Contains(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_MODULEX))
            {
                return "AG-815";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_TORCH) || deviceType.Equals("dcm-300"))
            {
                return "DCM-300";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_FRESNO))
            {
                return "Master Switchbox";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_WAHOO))
            {
                return "AG-372";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_HERO))
            {
                return "Section Switchbox";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_HULK))
            {
                return "FIQ Product/Section Control Module";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_RENO))
            {
                return "FIQ Rawson Module";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_MAGNUS))
            {
                return "FIQ Section Control Module";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_KATO))
            {
                return "Signal Input Module";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_KYLUN))
            {
                return "FIQ Seed Monitor Module";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_VOX))
            {
                return "SS-100";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_VM410))
            {
                return "VM-410";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_VM415))
            {
                return "VM-415";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_VM420))
            {
                return "VM-420";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_VM430))
            {
                return "VM-430";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_BARRA))
            {
                return "IMD-600";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_CUDA) || deviceType.Equals("ezpilot"))
            {
                return "SAM-200";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_G12) || deviceType.Equals("brimeto g12"))
            {
                return "TMX-2050";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_FREON) || deviceType.Equals("ice-module"))
            {
                return "EXP-100";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_UCA7))
            {
                return "UCA-7";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_SCM))
            {
                return "EZ-Steer";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_SHIFTER))
            {
                return "NAV-900";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_G10))
            {
                return "GFX-750";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_SIMULATED_GPS_DEVICE))
            {
                return "Simulated GPS Device";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_NICKEL))
            {
                return "NAV-500";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_NICKEL_DEMETER))
            {
                return "NAV-500 AutoGuidance";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_WHIPPET))
            {
                return "DorraFen Brimeto NAV-960";
            }
            else if (deviceType.Equals(PeripheralsProviderContract.DeviceType.DEVICE_TYPE_WHIPPET_DEMETER))
            {
                return "DorraFen Brimeto NAV-960 AutoGuidance";
            }
            // An unrecognized type gives an empty name, but the device is still listed.
            return "";
        }

        /// <summary>
        /// Runs on the background HandlerThread. It handles only CONNECT and ignores every other
        /// message.
        /// </summary>
        class NetworkHandler : Handler
        {
            UARTConnectionManager connManager = null;
            private DeviceModel UARTDevice;

            public NetworkHandler(UARTConnectionManager manager, Looper looper) : base(looper)
            {
                connManager = manager;
            }

            public override void HandleMessage(Message msg)
            {
                if (msg.What == CONNECT)
                {
                    connManager.Connect(UARTDevice);

                    // Opens the module manager and subscribes on channel 0 for the device's
                    // serial, with this manager receiving data through OnNewData. The device is
                    // reported connected only when ConnectionTaskCompleted finds the link made.
                    connManager._MasterModuleManager = MasterModuleManager.Open();
                    // When Subscribe returns null, EnableRx is skipped and ConnectionTaskCompleted
                    // then reports failure.
                    connManager._ModuleAPort = connManager._MasterModuleManager.Subscribe(UARTDevice.SerialNumber, 0, connManager);
                    if (connManager._ModuleAPort != null)
                        connManager._ModuleAPort.EnableRx();

                    // The result check is posted to the main thread because it may show alert
                    // dialogs.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (connManager.ConnectionTaskCompleted(UARTDevice.SerialNumber))
                            connManager.Connected(null, null);
                    });
                }
            }

            /// <summary>
            /// Must run before CONNECT is handled, since HandleMessage reads this device.
            /// ConnectUARTDevice keeps that order.
            /// </summary>
            public void SetUartDevice(DeviceModel uartDevice)
            {
                UARTDevice = uartDevice;
            }
        }
    }
}
