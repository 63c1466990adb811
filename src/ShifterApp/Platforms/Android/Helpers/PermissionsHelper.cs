/*
 * Checks and requests Android runtime permissions, holds the permission groups and request codes
 * the app uses, and passes each request's outcome to a stored callback. RequestPermissions keeps
 * the caller's delegate in one static field and then asks only for permissions not yet granted.
 * PermissionResult turns the grant results into a PermissionState and invokes that delegate. Below
 * Android 6.0 (M) every check passes and nothing is requested. The class also opens the
 * app-details and location settings screens so the user can change settings by hand.
 */
using System.Collections.Generic;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Microsoft.Maui.ApplicationModel;
using Shifter.DependencyInterface;
using Application = Android.App.Application;
using Uri = Android.Net.Uri;

namespace ShifterApp.Platforms.Android.Helpers
{
    public static class PermissionsHelper
    {
        /// <summary>
        /// Returns true below API level M, where permissions are granted at install time. Otherwise
        /// it returns true only when no entry still needs requesting, so an empty list also gives
        /// true.
        /// </summary>
        public static bool IsPermissionsGranted(Context context, string[] permissionsList)
        {
            return Build.VERSION.SdkInt < BuildVersionCodes.M
                   || GetPermissionsToRequest(context, permissionsList).Length == 0;
        }

        /// <summary>
        /// Keeps, in input order, each permission whose self-check is not Granted. For example,
        /// {coarse, fine} with only coarse granted returns {fine}.
        /// </summary>
        static string[] GetPermissionsToRequest(Context context, string[] permissionsList)
        {
            List<string> permissionsToRequestList = new List<string>();

            foreach (var permission in permissionsList)
            {
                if (ContextCompat.CheckSelfPermission(context, permission) != Permission.Granted)
                    permissionsToRequestList.Add(permission);
            }

            return permissionsToRequestList.ToArray();
        }

        /// <summary>
        /// Below M it returns before touching the stored delegate. From M onward it replaces the
        /// delegate even when everything is already granted and no system request is sent.
        /// </summary>
        public static void RequestPermissions(Activity context, string[] permissionsList, int requestCode, System.Delegate permissionDelegate = null)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                return;

            // One static slot serves every request. A second request made before the first result
            // arrives replaces the callback, so the first result goes to the second caller's
            // delegate.
            PermissionDelegate = permissionDelegate;

            string[] permissionsToRequest = GetPermissionsToRequest(context, permissionsList);
            // Only missing permissions go to the system dialog, together with the caller's request
            // code.
            if (permissionsToRequest.Length != 0)
                ActivityCompat.RequestPermissions(context, permissionsToRequest, requestCode);
        }

        /// <summary>
        /// Codes passed as requestCode to tell requests apart. They run consecutively from 111 to
        /// 123.
        /// </summary>
        public enum PermissionRequests
        {
            REQUEST_LOCATION_PERMISSION_TO_SEARCH = 111,
            REQUEST_LOCATION_PERMISSION_TO_CONNECT = 112,
        REQUEST_PERMISSION_TO_WRITE_CONFIG = 113,
            REQUEST_PERMISSION_TO_READ_LICENSE = 114,
            REQUEST_PERMISSION_CAMERA = 115,
            REQUEST_STORAGE_DATABASE = 116,
            REQUEST_PERMISSION_TO_READ_VDB = 117,
            REQUEST_PERMISSION_TO_READ_IMAGE = 118,
            REQUEST_BLUETOOTH_CONNECT = 119,
            REQUEST_PERMISSION_TO_READ_RAUCBTAR_FILE = 120,
            REQUEST_PERMISSION_TO_READ_QR_IMAGE_FILE = 121,
            REQUEST_PERMISSION_TO_POST_NOTIFICATION = 122,
            ALLOW_FPGA_UPDATE = 123,
        }

        public static readonly string[] LocationPermission = new string[] { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation };

        public static readonly string[] StoragePermission = new string[] { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };

        public static readonly string[] StoragePermission_API_33 = new string[] {Manifest.Permission.ReadMediaImages};

        public static readonly string[] CameraPermission = new string[] { Manifest.Permission.Camera };

        public static readonly string[] NotificationPermission = new string[] { Manifest.Permission.PostNotifications };


        /// <summary>
        /// Bluetooth connect and scan are runtime permissions only from Android 12 (S), which is
        /// why IsBluetoothPermissionGranted checks them only there.
        /// </summary>
        public static readonly string[] BluetoothPermission = new string[] { Manifest.Permission.BluetoothConnect, Manifest.Permission.BluetoothScan };
        /// <summary>
        /// Invoked by PermissionResult through DynamicInvoke with one PermissionState argument, so
        /// the delegate's signature must accept exactly that.
        /// </summary>
        static System.Delegate PermissionDelegate;

        /// <summary>
        /// The "package:" URI points the app-details screen at this app, where the user can grant
        /// permissions that were denied.
        /// </summary>
        public static void OpenSettingsScreen(Activity activity)
        {
            Intent intent = new Intent(global::Android.Provider.Settings.ActionApplicationDetailsSettings,
                                       Uri.Parse("package:" + Application.Context.PackageName));

            intent.AddFlags(ActivityFlags.NewTask);
            activity.StartActivity(intent);
        }

        /// <summary>
        /// Ignores requestCode and the permission names, so any result is reported to whichever
        /// delegate was stored last.
        /// </summary>
        public static void PermissionResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {

            // Granted only when every permission the request asked for was granted; a cancelled
            // request (empty results) counts as denied.
            bool isPermissionsGranted = grantResults.Length > 0 && grantResults.All(result => result == Permission.Granted);

            // When no delegate is stored, the result is dropped.
            PermissionDelegate?.DynamicInvoke(isPermissionsGranted ? PermissionState.STATE_PERMISSION_GRANTED : PermissionState.STATE_PERMISSION_DENIED);
        }

        /// <summary>
        /// Step to open Location Settings on Android Device
        /// </summary>
        public static void OpenLocationSettings(Activity activity)
        {
            Intent intent = new Intent(global::Android.Provider.Settings.ActionLocationSourceSettings);
            intent.AddFlags(ActivityFlags.NewTask);
            activity.StartActivity(intent);
        }

        /// <summary>
        /// Passes no delegate, so on M and later the stored callback is cleared to null. The
        /// request is made only on Android 12 and later, because below that the check always
        /// passes.
        /// </summary>
        public static void RequestBluetoothPermission()
        {
            if (!IsBluetoothPermissionGranted())
                RequestPermissions(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as MainActivity, BluetoothPermission, (int)PermissionRequests.REQUEST_BLUETOOTH_CONNECT);
        }

        /// <summary>
        /// Below Android 12 it returns true without any check.
        /// </summary>
        public static bool IsBluetoothPermissionGranted()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                return IsPermissionsGranted(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, BluetoothPermission);
            }
            return true;
        }
    }
}
