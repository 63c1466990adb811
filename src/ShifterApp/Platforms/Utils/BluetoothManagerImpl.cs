/*
 * Exposes Android Bluetooth operations to shared code by forwarding almost every call to the
 * BluetoothInterface singleton. The current MAUI activity is used for permission prompts, the
 * enable request and settings navigation. Connecting and searching are both gated on location
 * permission, and searching is also gated on the GPS provider being on. When GPS is off, the class
 * acts as the listener for the alert it shows, and that alert's buttons decide whether the user
 * goes to location settings or discovery is finished.
 */
using System;
using System.Text;

using Android.Util;
using Microsoft.Maui.Controls.PlatformConfiguration;
using ShifterApp.Platforms.Android;

using Shifter.Models;
using Shifter.DependencyInterface;
using ShifterApp.Platforms.Android.Helpers;
using Android.Bluetooth;
using Android;
using ShifterApp.Platforms.Android.BluetoothWrapper;
using ShifterApp.Translation;
using System.Text.Json.Nodes;

namespace ShifterApp.Platforms.Utils
{
    public class BluetoothManagerImpl : IBluetoothManager, IAlertButtonListener
    {
        private DeviceGroup PairedDevices = new DeviceGroup(CommonUtil.Instance.GetString("paired"));
        private DeviceGroup DevicesFound = new DeviceGroup(CommonUtil.Instance.GetString("available"));

        public bool IsBluetoothSupported()
        {
            return BluetoothInterface.GetInstance().IsBluetoothSupported();
        }

        public bool IsBluetoothOn()
        {
            return BluetoothInterface.GetInstance().IsBluetoothEnabled();
        }


        /// <summary>
        /// When location permission is missing, the device is parked on the activity and a
        /// permission request tagged REQUEST_BLUETOOTH_CONNECT is issued, and no connection is
        /// attempted in this call. With permission granted, the connection is started directly
        /// using the application context.
        /// </summary>
        public void ConnectToDevice(DeviceModel deviceInfo)
        {

            MainActivity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as MainActivity;
            BluetoothInterface btInterface = BluetoothInterface.GetInstance();

            FileLoggerImp.Instance.LogAndFlush("Main activity Pair to Device Called "+ deviceInfo.GetDeviceName());
            if (!PermissionsHelper.IsPermissionsGranted(Microsoft.Maui.ApplicationModel.Platform.AppContext, PermissionsHelper.LocationPermission))
            {
                activity.SetDeviceToConnect(deviceInfo);
                PermissionsHelper.RequestPermissions(activity, PermissionsHelper.LocationPermission, (int)PermissionsHelper.PermissionRequests.REQUEST_BLUETOOTH_CONNECT);
                return;
            }
            btInterface.ConnectToDevice(Microsoft.Maui.ApplicationModel.Platform.AppContext, deviceInfo);
        }

        public void DisconnectDevice()
        {
            BluetoothInterface.GetInstance().DisconnectDevice();
        }

        public void RequestDiscoverable(int timeoutInSeconds)
        {
            BluetoothInterface.GetInstance().RequestDiscoverable(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, timeoutInSeconds);
        }

        public DeviceGroup GetDevicesFound()
        {
            return BluetoothInterface.GetInstance().GetAvailableDevices();
        }

        public DeviceGroup GetPairedDevices()
        {
            return BluetoothInterface.GetInstance().GetPairedDevices();
        }

        public void TurnOffBluetooth()
        {
            BluetoothInterface.GetInstance().TurnOffBluetooth();
        }

        public void TurnOnBluetooth()
        {
            MainActivity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as MainActivity;
            // Hands the interface's current state delegate to the activity before the enable
            // request starts, so the activity holds the same callback that was registered through
            // SetBluetoothStateDelegate.
            activity.SetBluetoothStateDelegate(BluetoothInterface.GetInstance().GetBluetoothStateDelegate());
            BluetoothInterface.GetInstance().TurnOnBluetooth(activity);
        }

        public void CancelDiscovery()
        {
            BluetoothInterface btInterface = BluetoothInterface.GetInstance();
            btInterface.CancelDiscovery();

            FileLoggerImp.Instance.LogAndFlush("SetSearchTaskResult BTHelper1");
            // Reports cancellation to the search listener after stopping discovery, and does
            // nothing if no search delegate is set. DynamicInvoke checks arguments at runtime, so
            // a delegate that does not take a single SearchState-compatible argument throws here.
            btInterface.GetBluetoothSearchDelegate()?.DynamicInvoke(SearchState.SEARCH_STATE_CANCELED);

        }

        public void RefreshPairedDevices()
        {
            BluetoothInterface.GetInstance().UpdatePairedDevices();
        }

        /// <summary>
        /// Starts a scan for nearby devices only when the GPS provider is enabled. A missing
        /// location permission triggers a request tagged REQUEST_LOCATION_PERMISSION_TO_SEARCH, and
        /// the method still goes on to the GPS check.
        /// </summary>
        public void RefreshDevicesFound()
        {
            MainActivity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as MainActivity;
            BluetoothInterface btInterface = BluetoothInterface.GetInstance();
            if (!PermissionsHelper.IsPermissionsGranted(Microsoft.Maui.ApplicationModel.Platform.AppContext, PermissionsHelper.LocationPermission))
            {
                // Request Location Permission
                PermissionsHelper.RequestPermissions(activity, PermissionsHelper.LocationPermission, (int)PermissionsHelper.PermissionRequests.REQUEST_LOCATION_PERMISSION_TO_SEARCH);
            }
            var manager = global::Android.Locations.LocationManager.FromContext(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as MainActivity);

            // With GPS off, any running discovery is cancelled, so search listeners get
            // SEARCH_STATE_CANCELED, and the alert is shown with this object as its button
            // listener. The scan is then skipped.
            if (!manager.IsProviderEnabled(global::Android.Locations.LocationManager.GpsProvider))
            {
                CancelDiscovery();
                AlertHelperImpl.Instance.ShowAlert(ResourceLoader.Instance["gps_disabled"],
              ResourceLoader.Instance["gps_required_message"], ResourceLoader.Instance["Ok"], ResourceLoader.Instance["Cancel"], this, false, false
              );

                return;
            }
            btInterface.UpdateAvailableDevices(activity, true);
        }


        private void SetSearchResult(System.Delegate searchDelegate, PermissionState permissionState)
        {
            searchDelegate?.DynamicInvoke(SearchState.SEARCH_STATE_CANCELED);
        }

        public ConnectionInfo GetConnectionState()
        {
            return new ConnectionInfo();
        }

        /// <summary>
        /// Registers the listener on the singleton, so it outlives this object and replaces
        /// whatever was set before.
        /// </summary>
        public void SetBluetoothStateDelegate(System.Delegate bluetoothStateDelegate)
        {
            BluetoothInterface.GetInstance().SetBluetoothStateDelegate(bluetoothStateDelegate);
        }

        public void SetBluetoothSearchDelegate(System.Delegate bluetoothSearchDelegate)
        {
            BluetoothInterface.GetInstance().SetBluetoothSearchDelegate(bluetoothSearchDelegate);
        }

        public void SetUpdateFirmwareStateDelegate(System.Delegate updateFirmwareStateDelegate)
        {
            BluetoothInterface.GetInstance().SetUpdateFirmwareStateDelegate(updateFirmwareStateDelegate);
        }

       

        /// <summary>
        /// The alert's OK button opens the system location settings so the user can turn GPS on,
        /// and no scan is restarted from here.
        /// </summary>
        public void PositiveButtonClicked()
        {
             PermissionsHelper.OpenLocationSettings(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as MainActivity);
        }

        /// <summary>
        /// The alert's Cancel button tells the interface that discovery is finished.
        /// </summary>
        public void NegativeButtonClicked()
        {
            BluetoothInterface.GetInstance().BluetoothDiscoveryFinished();
        }

        public void Cancelled()
        {
        }
    }
}
