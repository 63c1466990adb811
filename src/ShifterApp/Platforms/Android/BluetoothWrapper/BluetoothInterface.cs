/*
 * Wraps the Android Bluetooth adapter in one shared object that lists paired and discovered
 * devices, runs discovery, connects through a BTConnectionManager and passes TSIP packets and raw
 * bytes to it. A connection starts in ConnectToDevice(Context, DeviceModel), which goes through
 * PairAndConnectDevice to the private ConnectToDevice; that overload records DeviceToConnect, and
 * DeviceConnected later promotes it to ConnectedDevice. The listener methods (device found,
 * discovery started and finished, connected, disconnected, timeout) update the two DeviceGroup
 * lists and report to delegates set by callers. State lives only in this instance: the adapter,
 * the manager, both device lists, the two device slots and the delegates.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Application = Android.App.Application;
using Path = System.IO.Path;
using AndroidX.Core.Content;
using ShifterApp.Translation;
using Shifter.Tsip;
using Shifter.Models;
using static Microsoft.Maui.ApplicationModel.Permissions;
using ShifterApp.Platforms.Android.Helpers;
using Shifter.Util;
using Microsoft.Maui.Handlers;
using Java.IO;
using Shifter.DependencyInterface;
using Shifter.Views;
using ShifterApp.Platforms.Utils;
using ShifterApp.Platforms.Android;
using ShifterApp.Platforms.Android.Utils;
using static ShifterApp.Platforms.Android.Utils.BTConnectionHandler;

namespace ShifterApp.Platforms.Android.BluetoothWrapper
{
    class BluetoothInterface : IBluetoothStateListener, ICommunicationInterface
    {
        private const String TAG = "BluetoothInterface";
        /// <summary>
        /// Created on first GetInstance call. Each paired-device entry built in UpdatePairedDevices
        /// holds a reference to it.
        /// </summary>
        static BluetoothInterface Instance;
        /// <summary>
        /// Request code that comes back with the user's answer to the enable-Bluetooth prompt in
        /// the activity's result callback.
        /// </summary>
        public const int REQ_ENABLE_BLUETOOTH = 111;
        /// <summary>
        /// Null on hardware without Bluetooth. The methods that use the adapter check for null
        /// first, and IsBluetoothSupported reports it.
        /// </summary>
        BluetoothAdapter BTAdapter;
        BTConnectionManager BTConnectionMgr;
        /// <summary>
        /// Set by DeviceConnected from DeviceToConnect. UnableToConnect and DeviceDisConnected
        /// clear it.
        /// </summary>
        DeviceModel? ConnectedDevice;
        DeviceModel? DeviceToConnect;
        /// <summary>
        /// GetPairedDevices and GetAvailableDevices return these same objects, so callers see each
        /// clear, add and remove done here. The group titles come from localized resources.
        /// </summary>
        DeviceGroup PairedDevicesList = new (ResourceLoader.Instance["paired"]);
        DeviceGroup DevicesFoundList = new (ResourceLoader.Instance["available"]);

        /// <summary>
        /// Each delegate is called with DynamicInvoke, so its parameters must match what is passed:
        /// a bool for connection and Bluetooth state, a SearchState for search, and a bool and a
        /// string for firmware update.
        /// </summary>
        private Delegate? ConnectionStateDelegate;
        private Delegate? BluetoothStateDelegate;
        private Delegate? BluetoothSearchDelegate;
        private Delegate? UpdateFirmwareStateDelegate;
        private bool isShowing = false;

        private BluetoothInterface()
        {
            BTAdapter = BluetoothAdapter.DefaultAdapter;
            // The connection manager is built with the application context, not an activity.
            InitConnectionManager(Microsoft.Maui.ApplicationModel.Platform.AppContext, new BTConnectionHandler());
        }


        public static BluetoothInterface GetInstance()
        {
            if (Instance == null)
                Instance = new BluetoothInterface();
            return Instance;
        }

        /// <summary>
        /// The old manager is stopped before it is replaced, so no more than one manager runs at a
        /// time.
        /// </summary>
        public void InitConnectionManager(Context context, BTConnectionHandler handler)
        {
            BTConnectionMgr?.StopConnectionManager();
            BTConnectionMgr = null;
            BTConnectionMgr = new BTConnectionManager(context, handler);
        }

        /// <summary>
        /// isValidDevice is false when the device could not be resolved from its MAC address. In
        /// that case the paired list is rebuilt, listeners are told the connection failed, and an
        /// alert is shown. Otherwise DeviceToConnect is stored for DeviceConnected to pick up.
        /// </summary>
        async void ConnectToDevice(DeviceModel deviceInfo, bool isValidDevice)
        {
            if (isValidDevice)
            {
                DeviceToConnect = deviceInfo;
                BTConnectionMgr?.Connect(DeviceToConnect);
            }
            else
            {
                UpdatePairedDevices();
                UnableToConnect();
                AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["failed"], ResourceLoader.Instance["unable_to_connect_selected_device"], ResourceLoader.Instance["Ok"], null);
            }
        }
        /**
         * Sends a TSIPPacket to theAP
         */
        public void SendTSIPPacket(TSIPPacket packet)
        {
            BTConnectionMgr?.Write(packet);
        }
        /**
         * Adds a TSIPHandler to listen for messages from the AP
         */
        public void AddTsipHandler(int responsePacketId, TSIPCodec.ITSIPHandler handler)
        {
            // Handlers are keyed by response packet id and added to the current manager's codec.
            // The call does nothing while no manager exists.
            BTConnectionMgr?.GetTSIPCodec().AddHandler(responsePacketId, handler);
        }

        public void RemoveTsipHandler(int responsePacketId)
        {
            BTConnectionMgr?.GetTSIPCodec().RemoveHandler(responsePacketId);
        }
        public void SendDataToConnectedDevice(Byte[] data)
        {
            BTConnectionMgr?.Write(data);
        }

        public DeviceGroup GetPairedDevices()
        {
            return PairedDevicesList;
        }

        public DeviceGroup GetAvailableDevices()
        {
            return DevicesFoundList;
        }
        public void ShutDownConnectionManager()
        {
            BTConnectionMgr?.StopConnectionManager();
        }

        public void SetConnectionFeature(Shifter.DependencyInterface.ConnectionFeature connectionFeature)
        {
            BTConnectionMgr?.SetConnectionFeature(connectionFeature);
        }

        /**
        * Returns true if Bluetooth is supported
        */
        public Boolean IsBluetoothSupported()
        {
            return (BTAdapter != null);
        }
        /**
         * Returns true if Bluetooth is enabled in system settings
         */
        public Boolean IsBluetoothEnabled()
        {
            if (BTAdapter == null)
                return false;
            return BTAdapter.IsEnabled;
        }

        /// <summary>
        /// Does nothing if the adapter is missing or already enabled; without the permission it is
        /// asked for, and the next tap asks to enable. The user's answer returns to the activity
        /// under REQ_ENABLE_BLUETOOTH.
        /// </summary>
        public void TurnOnBluetooth(Activity activity)
        {
            // The permission request is sent on every call, even when the adapter is already
            // enabled.
            PermissionsHelper.RequestBluetoothPermission();
            if (BTAdapter != null && !BTAdapter.IsEnabled && PermissionsHelper.IsBluetoothPermissionGranted())
            {
                Intent i = new (BluetoothAdapter.ActionRequestEnable);
                activity.StartActivityForResult(i, REQ_ENABLE_BLUETOOTH);
            }
            FileLoggerImp.Instance.LogAndFlush("Turn On Bluetooth Called");
        }

        /**
         * Initiates discoverable servers
         * timeoutInSeconds is the number of seconds device will appear on scans
         */
        public void RequestDiscoverable(Activity activity, int timeoutInSeconds)
        {
            // The user is prompted only when the adapter is not already connectable and
            // discoverable.
            if (BTAdapter != null && BTAdapter.ScanMode != ScanMode.ConnectableDiscoverable)
            {
                Intent i = new (BluetoothAdapter.ActionRequestDiscoverable);
                i.AddFlags(ActivityFlags.NewTask);
                i.PutExtra(BluetoothAdapter.ExtraDiscoverableDuration, timeoutInSeconds);
                activity.StartActivity(i);
            }
        }
        /**
         * Updates the list of paired bluetooth devices
         */
        public void UpdatePairedDevices()
        {
            if (BTAdapter == null)
                return;
            FileLoggerImp.Instance.LogAndFlush("Paired Devices Called");
            // The list is cleared before the enabled check, so a disabled adapter leaves the
            // paired list empty.
            PairedDevicesList.Clear();
            if (BTAdapter.IsEnabled)
            {
                
                if (!PermissionsHelper.IsBluetoothPermissionGranted())
                {
                    FileLoggerImp.Instance.LogAndFlush("Bluetooth permission not granted");
                    // Without permission the list stays empty, and the user is asked for
                    // permission for a later call.
                    PermissionsHelper.RequestBluetoothPermission();
                }
                else
                {
                    foreach (BluetoothDevice device in BTAdapter.BondedDevices)
                    {  
                        // Bonded devices without a name or an address are skipped.
                        if (!String.IsNullOrEmpty(device.Name) && !String.IsNullOrEmpty(device.Address))
                        {                         
                            String serialNumber = "";
                            // The serial number is the text after the first colon in the name. For
                            // example, "ABC:1234" gives "1234", and a name without a colon gives
                            // an empty serial number.
                            if (device.Name.Contains(":"))
                                serialNumber = device.Name.Substring(device.Name.IndexOf(":")+1);

                            DeviceModel deviceInfo = new (device.Name ?? "", device.Address ?? "", GetInstance(), serialNumber, DeviceType.BLUETOOTH_DEVICE, true, false);
                            // Every rebuilt entry starts as not connected. A device that was
                            // connected is not marked here.
                            deviceInfo.SetIsConnected(false);
                            PairedDevicesList.Add(deviceInfo);
                            FileLoggerImp.Instance.LogAndFlush("Paired Device Found " + device.Name + " Address " + device .Address + " Serial number :" + serialNumber);
                        }
                    }
                }
                // Devices that are already paired are removed from the available list, so each
                // device appears in only one group.
                RemoveDuplicateDevices();
            }
        }

        /// <summary>
        /// For each paired device, the found list is searched for the same MAC address and the
        /// first match is removed. For example, a paired device AA and found devices [BB, AA] leave
        /// [BB].
        /// </summary>
        private void RemoveDuplicateDevices()
        {
            Boolean isDuplicate = false;
            DeviceModel duplicate = null;
            foreach (var pairedDevice in PairedDevicesList)
            {
                foreach (var foundDevice in DevicesFoundList)
                {
                    if (pairedDevice.GetMacAddress().Equals(foundDevice.GetMacAddress()))
                    {
                        isDuplicate = true;
                        duplicate = foundDevice;
                        break;
                    }
                }
                if (isDuplicate && DevicesFoundList.Contains(duplicate))
                {
                    DevicesFoundList.Remove(duplicate);
                    isDuplicate = false;
                }
            }
        }
        public void DisconnectDevice()
        {
            BTConnectionMgr?.StopConnectionManager();
        }
        /**
         * Starts a search for available bluetooth devices
        */
        public void UpdateAvailableDevices(Context context, bool isVisible = false)
        {
            isShowing = isVisible;
            
            if (BTAdapter == null)
                return;
            FileLoggerImp.Instance.LogAndFlush("Search Bluetooth Called");
            // Old results are cleared and any running scan is cancelled before a new discovery
            // starts. Results arrive through BluetoothDeviceFound.
            DevicesFoundList.Clear();
            CancelDiscovery();
            if (BTAdapter.IsEnabled && !BTAdapter.IsDiscovering)
            {
                BTAdapter.StartDiscovery();
            }
            isShowing = false;
        }
        /**
         * Cancels running device search
         */
        public void CancelDiscovery()
        {
            // Cancelling needs the Bluetooth permission. Without it, a running scan is left to
            // finish.
            if (PermissionsHelper.IsBluetoothPermissionGranted() && BTAdapter != null && BTAdapter.IsEnabled && BTAdapter.IsDiscovering)
            {
                BTAdapter.CancelDiscovery();
            }
        }

        /**
         * Runs connection thread
         * NOTE: it overrides the existing connection, so may not be appropriate for use in multiple connections
         */
        public void ConnectToDevice(Context context, DeviceModel deviceInfo)
        {
            // Discovery is cancelled first, even when the call then returns early because of a
            // null argument or a disabled adapter.
            CancelDiscovery();
            FileLoggerImp.Instance.LogAndFlush("ConnectToDevice Called");
            if (context == null || deviceInfo == null)
                return;
            if (BTAdapter == null || !BTAdapter.IsEnabled)
                return;
            FileLoggerImp.Instance.LogAndFlush("Connection Manager object is Null : " + (BTConnectionMgr == null));
            
            PairAndConnectDevice(deviceInfo);
        }

        private void PairAndConnectDevice(DeviceModel deviceInfo)
        {
            // The device is looked up by its MAC address on the default adapter. A null result
            // takes the failure path in the private ConnectToDevice.
            var device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(deviceInfo.MacAddress);
            ConnectToDevice(deviceInfo, device != null);
        }

        /**
         * Turns off the Adapter
         */
        public void TurnOffBluetooth()
        {
            FileLoggerImp.Instance.LogAndFlush("Turn Off Bluetooth Called");
            CancelDiscovery();
            BTAdapter?.Disable();
        }

        public void BluetoothDeviceFound(DeviceModel deviceFound)
        {
            // The found event is sent for every result, including results that are then skipped as
            // duplicates, nameless or paired.
            BluetoothSearchDelegate?.DynamicInvoke(SearchState.SEARCH_STATE_DEVICE_FOUND);
            Boolean isListed = false;

            foreach (var item in DevicesFoundList) 
            {
                // Duplicates are detected by MAC address, so a device reported twice during one
                // scan is listed once.
                if (item != null && !string.IsNullOrEmpty(item.MacAddress) && item.MacAddress.Equals(deviceFound.MacAddress))
                {
                    isListed = true;
                    break;
                }
            }
            if (!isListed && deviceFound.GetDeviceName() != null && !IsPaired(deviceFound))
                DevicesFoundList?.Add(deviceFound);
        }

        private Boolean IsPaired(DeviceModel device)
        {
            if (BTAdapter == null || !BTAdapter.IsEnabled)
                return false;

            // The check uses the adapter's bonded set, not PairedDevicesList, so it works even
            // before UpdatePairedDevices has run.
            foreach (BluetoothDevice btDevice in BTAdapter.BondedDevices)
            {   
                if (btDevice.Address.Equals(device.GetMacAddress())){
                    return true;
                }
            }
            return false;
            
        }

        public void BluetoothEnabled()
        {
            BluetoothStateDelegate?.DynamicInvoke(true);
        }

        public void BluetoothDisabled()
        {
            BluetoothStateDelegate?.DynamicInvoke(false);
        }

        public void BluetoothDeviceDisconnected()
        {
            // The manager is stopped before ConnectedDevice is cleared and listeners get false.
            DisconnectDevice();
            DeviceDisConnected();
        }

        public void SetFirmwareUpdateStatus(bool isAllowed, String selectedDevice)
        {
            UpdateFirmwareStateDelegate?.DynamicInvoke(isAllowed, selectedDevice);
        }

        public void BluetoothDiscoveryStarted(Context context)
        {
            BluetoothSearchDelegate?.DynamicInvoke(SearchState.SEARCH_STATE_STARTED);
        }

        public void BluetoothDiscoveryFinished()
        {
            BluetoothSearchDelegate?.DynamicInvoke(SearchState.SEARCH_STATE_COMPLETED);
        }

        public DeviceModel GetConnectedDevice()
        {
            return this.ConnectedDevice;
        }

        /// <summary>
        /// Precondition: DeviceToConnect must already be set by the private ConnectToDevice.
        /// Otherwise ConnectedDevice is null and SetIsConnected throws.
        /// </summary>
        public void DeviceConnected()
        {
            ConnectedDevice = DeviceToConnect;
            ConnectedDevice.SetIsConnected(true);
            UpdateDeviceStatus(ConnectedDevice);
            ConnectionStateDelegate?.DynamicInvoke(true);
        }

        public void UnableToConnect()
        {
            // Only ConnectedDevice is cleared; DeviceToConnect is kept. Listeners get false
            // whether or not a device was connected.
            if (ConnectedDevice != null)
            {
                ConnectedDevice.SetIsConnected(false);
                UpdateDeviceStatus(ConnectedDevice);
                ConnectedDevice = null;
            }
            ConnectionStateDelegate?.DynamicInvoke(false);
        }

        public void DeviceDisConnected()
        {
            if (ConnectedDevice != null)
            {
                // The toast appears only when a device was connected. Listeners get false in
                // either case.
                AlertUtil.Instance.ShowToast(ResourceLoader.Instance["device_disconnected"]);
                ConnectedDevice.SetIsConnected(false);
                UpdateDeviceStatus(ConnectedDevice);
                ConnectedDevice = null;
            }
            ConnectionStateDelegate?.DynamicInvoke(false);
        }

       

        /// <summary>
        /// A device that is already in the paired list is removed and reinserted at the same index,
        /// so it keeps its position. Any other device causes the whole paired list to be rebuilt
        /// from the adapter.
        /// </summary>
        void UpdateDeviceStatus(DeviceModel deviceToUpdate)
        {
            if (deviceToUpdate != null && PairedDevicesList.Contains(deviceToUpdate))
            {
                int index = PairedDevicesList.IndexOf(deviceToUpdate);
                PairedDevicesList.RemoveAt(index);
                PairedDevicesList.Insert(index, deviceToUpdate);
            }
            else
            {
                UpdatePairedDevices();
            }
        }

        /// <summary>
        /// The manager is told about the timeout before listeners get false. ConnectedDevice is not
        /// cleared here.
        /// </summary>
        public void ReadTimeOut()
        {
            BTConnectionMgr?.ReadTimeout();
            ConnectionStateDelegate?.DynamicInvoke(false);
        }


        public void SetUpdateFirmwareStateDelegate(Delegate updateFirmwareStateDelegate)
        {
            this.UpdateFirmwareStateDelegate = updateFirmwareStateDelegate;
        }
        public void SetConnectionStateDelegate(Delegate connectionStateDelegate)
        {
            this.ConnectionStateDelegate = connectionStateDelegate;
        }

        public void SetBluetoothStateDelegate(Delegate bluetoothStateDelegate)
        {
            this.BluetoothStateDelegate = bluetoothStateDelegate;
        }

        public void SetBluetoothSearchDelegate(Delegate bluetoothSearchDelegate)
        {
            this.BluetoothSearchDelegate = bluetoothSearchDelegate;
        }

        public Delegate GetConnectionStateDelegate()
        {
            return ConnectionStateDelegate;
        }

        public Delegate GetBluetoothStateDelegate()
        {
            return BluetoothStateDelegate;

        }

        public Delegate GetBluetoothSearchDelegate()
        {
            return BluetoothSearchDelegate;
        }
        
        public void ReleaseInterface()
        {
            // This stops the manager but keeps the object. Only InitConnectionManager replaces it.
            BTConnectionMgr?.StopConnectionManager();
        }

        public ConnectionState GetConnectionState()
        {
            // Returns NONE before any manager exists. Otherwise it returns the manager's own
            // state.
            if (BTConnectionMgr == null)
                return ConnectionState.CONNECTION_STATE_NONE;
            return BTConnectionMgr.GetState();
        }
    }
}
