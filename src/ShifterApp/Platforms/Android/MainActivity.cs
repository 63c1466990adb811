using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Shifter.Models;
using ShifterApp.Platforms.Android.BluetoothWrapper;
using ShifterApp.Platforms.Android.FilePicker;
using ShifterApp.Platforms.Android.Helpers;

namespace ShifterApp.Platforms.Android
{
    /// <summary>
    /// Hosts the MAUI pages. SplashActivity starts it. The app shows LaunchPage until the storage
    /// permission is granted, then goes on to the terms or the landing page. Android's permission and
    /// activity results come back here and are handed on.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
        private bool isVisible;
        private DeviceModel deviceToConnect;
        private Delegate bluetoothStateDelegate;
        private readonly BluetoothStateReceiver bluetoothReceiver = new BluetoothStateReceiver();

        private static string[] StoragePermission => Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu ? PermissionsHelper.StoragePermission_API_33 : PermissionsHelper.StoragePermission;

        public bool IsActivityVisible() => isVisible;

        /// <summary>
        /// The device waiting for the location permission (request code 119); it is connected once
        /// the permission is granted.
        /// </summary>
        public void SetDeviceToConnect(DeviceModel device) => deviceToConnect = device;

        /// <summary>
        /// Told the outcome of the Bluetooth enable request: true when the user turned Bluetooth on.
        /// </summary>
        public void SetBluetoothStateDelegate(Delegate stateDelegate) => bluetoothStateDelegate = stateDelegate;

        /// <summary>
        /// Bluetooth state, discovery and link broadcasts reach BluetoothInterface through the receiver
        /// while the activity exists. The app leaves LaunchPage once the storage permission is granted,
        /// at once or when the request is answered; a refusal goes
        /// back to LaunchPage's own check.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var filter = new IntentFilter(BluetoothDevice.ActionFound);
            filter.AddAction(BluetoothAdapter.ActionDiscoveryStarted);
            filter.AddAction(BluetoothAdapter.ActionDiscoveryFinished);
            filter.AddAction(BluetoothAdapter.ActionStateChanged);
            filter.AddAction(BluetoothDevice.ActionBondStateChanged);
            filter.AddAction(BluetoothDevice.ActionAclConnected);
            filter.AddAction(BluetoothDevice.ActionAclDisconnected);
            RegisterReceiver(bluetoothReceiver, filter);

            if (PermissionsHelper.IsPermissionsGranted(this, StoragePermission))
                NavigateToNextPage();
            else
                PermissionsHelper.RequestPermissions(this, StoragePermission, (int)PermissionsHelper.PermissionRequests.REQUEST_STORAGE_DATABASE);
        }

        private static void NavigateToNextPage() => ((Shifter.App)Microsoft.Maui.Controls.Application.Current).NavigateToNextPage(isPermissionsGranted: true);

        protected override void OnDestroy()
        {
            UnregisterReceiver(bluetoothReceiver);
            base.OnDestroy();
        }

        protected override void OnResume()
        {
            base.OnResume();
            isVisible = true;
        }

        protected override void OnPause()
        {
            isVisible = false;
            base.OnPause();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsHelper.PermissionResult(requestCode, permissions, grantResults);
            if (requestCode == (int)PermissionsHelper.PermissionRequests.REQUEST_STORAGE_DATABASE)
            {
                if (PermissionsHelper.IsPermissionsGranted(this, StoragePermission))
                    NavigateToNextPage();
                else
                    (Microsoft.Maui.Controls.Application.Current.MainPage as Shifter.Views.LaunchPage)?.CheckStoragePermission();
            }
            if (requestCode == (int)PermissionsHelper.PermissionRequests.REQUEST_BLUETOOTH_CONNECT && deviceToConnect != null)
            {
                if (PermissionsHelper.IsPermissionsGranted(this, PermissionsHelper.LocationPermission))
                    BluetoothInterface.GetInstance().ConnectToDevice(this, deviceToConnect);
                else
                    BluetoothInterface.GetInstance().UnableToConnect();
                deviceToConnect = null;
            }
            else if (requestCode == (int)PermissionsHelper.PermissionRequests.REQUEST_BLUETOOTH_CONNECT && PermissionsHelper.IsBluetoothPermissionGranted())
                BluetoothInterface.GetInstance().UpdatePairedDevices();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == BluetoothInterface.REQ_ENABLE_BLUETOOTH)
                bluetoothStateDelegate?.DynamicInvoke(resultCode == Result.Ok);
            else
                FilePickerHelper.GetInstance().PickedItem(requestCode, data, this);
        }
    }
}
