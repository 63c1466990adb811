/*
 * Android-side helpers behind ICommonUtil: resource lookups, service and notification-listener
 * status, screen settings, file sharing, clipboard and camera access, and license handling.
 * License text flows through ConvertLicenseData, which uses AddMissedPrefix to restore a truncated
 * scheme. It then wraps the codes into a JSON object with sn and codeList.
 * ConvertUriToLicenseModel turns one license URI into a LicenseModel, using the query-parameter
 * names kept as static strings. Several calls act on Platform.CurrentActivity, and some cast it to
 * MainActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Network.Response;
using ShifterApp.Helpers;
using ShifterApp.Platforms.Android.Helpers;
using ShifterApp.Platforms.Database;
using ShifterApp.Platforms.Android;
using ShifterApp.Translation;

namespace ShifterApp.Platforms.Utils
{
    public class CommonUtil : ICommonUtil
    {
        static CommonUtil instance;
        /// <summary>
        /// Callback given to RequestCameraPermission; kept so it can be handed on to
        /// PermissionsHelper when permission must be requested.
        /// </summary>
        private Delegate CameraPermissionDelegate;

        public static CommonUtil Instance
        {
            get
            {
                // The instance is created on first access and the same one is returned afterwards.
                return instance ?? (instance = new CommonUtil());
            }
        }

        /// <summary>
        /// Query-parameter names read from a license URI by ConvertUriToLicenseModel.
        /// </summary>
        public static string VERSION = "version";
        public static string ISSUER = "issuer";
        public static string PERMISSION = "permission";
        public static string UNIT = "unit";
        public static string START = "start";
        public static string STOP = "stop";
        public static string NAME = "name";
        public static string CATEGORY = "category";
        public static string DESC = "desc";
        public static string SERIAL = "serial";
        public static string INSERTED_AT = "insertedAt";

        public string GetLabel(Type type,string name)
        {
            string label = "";

            if(type!=null)
            {
                // Example: type Foo and name "Bar" give the key "Foo_Bar"; without a translation
                // the name "Bar" itself is returned, and a null type gives an empty string.
                string key=  type.Name + "_" + name;

                if(ResourceLoader.Instance[key]== null)
                    label = name;
                else
                label= ResourceLoader.Instance[key];
            }

            return label;
        }

        public string GetString(string name, string objects1 = null, string objects2 = null)
        {
            Context context = global::Android.App.Application.Context;
            // Identifier lookup by name within a fixed package; 0 means no such string resource,
            // and the method then returns null.
            int resourceId = context.Resources.GetIdentifier(name, "string", "com.brimeto.ag.toolbox");
            if (resourceId != 0)
            {
                // The two optional values fill the format arguments of the resource string.
                return context.Resources.GetString(resourceId, objects1, objects2);
            }
            return null;
        }

        public bool IsServiceRunning()
        {
            bool isServiceRunning = false;
            Context context = global::Android.App.Application.Context;

            var manager = (ActivityManager)context.GetSystemService(Context.ActivityService);
            IList<ActivityManager.RunningServiceInfo> services = manager
                    .GetRunningServices(Int32.MaxValue);
            foreach (ActivityManager.RunningServiceInfo rsi in services)
            {
                // Matches by class-name suffix and process, so only a DatabaseService running in
                // this app's own process counts.
                string serviceClassName = typeof(DatabaseService).Name;

                if (rsi.Process == context.PackageName && rsi.Service.ClassName.EndsWith(serviceClassName))
                {
                    isServiceRunning = true;
                    break;
                }
            }
            return isServiceRunning;
        }

        public void SetScreenOrientation(bool isLandscape)
        {
            if (isLandscape)
            {
                ((MainActivity)Platform.CurrentActivity).RequestedOrientation = ScreenOrientation.Landscape;
            }
            else
            {
                ((MainActivity)Platform.CurrentActivity).RequestedOrientation = ScreenOrientation.Portrait;
            }
        }

        public void KeepscreenON()
        {
            // The flag stays on the window until cleared; this class never clears it.
            Platform.CurrentActivity.Window.SetFlags(global::Android.Views.WindowManagerFlags.KeepScreenOn, global::Android.Views.WindowManagerFlags.KeepScreenOn);
        }

        public void ShowPermissionActivity()
        {
            // Opens the system screen where the user grants notification-listener access.
            var intent = new Intent("android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS");
            Platform.AppContext.StartActivity(intent);
        }

        public bool IsNotificationListener()
        {
            bool isListener = false;

            var listeners = NotificationManagerCompat.GetEnabledListenerPackages(global::Android.App.Application.Context);
            // True only when this app's package is among the enabled listener packages.
            if (listeners.ToList().Contains(global::Android.App.Application.Context.PackageName))
            {
                isListener = true;
            }

            return isListener;
        }

        public void InitService()
        {
            // Without listener access the settings screen is opened, but NotificationService is
            // started either way.
            if (!IsNotificationListener())
            {
                var intent = new Intent("android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS");
                Platform.CurrentActivity.StartActivity(intent);
            }
            var startIntent = new Intent(global::Android.App.Application.Context, typeof(NotificationService));
            global::Android.App.Application.Context.StartService(startIntent);
        }

        public void StopService()
        {
            var startIntent = new Intent(global::Android.App.Application.Context, typeof(NotificationService));
            global::Android.App.Application.Context.StopService(startIntent);
        }

        public void UpdateFirmware(string uri)
        {
            // Firmware is passed on as a shared file: the chooser lets the user pick the receiving
            // app, and the read-permission flag lets it open the URI.
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("*/*");
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.PutExtra(Intent.ExtraStream, global::Android.Net.Uri.Parse(uri));
            Platform.CurrentActivity.StartActivity(Intent.CreateChooser(intent, "Share File"));
        }

        public int GetNumCameras()
        {
            var context = global::Android.App.Application.Context;
            var numCameras = 0;
            // Returns 0 when the device reports no camera feature.
            if (context.PackageManager.HasSystemFeature(PackageManager.FeatureCamera))
            {
                numCameras = global::Android.Hardware.Camera.NumberOfCameras;
            }

            return numCameras;
        }

        public string GetClipBoardText()
        {
            var clipboardManager = (ClipboardManager) global::Android.App.Application.Context.GetSystemService(global::Android.App.Application.ClipboardService);
            // Only plain-text clips are read, and only their first item; anything else gives null.
            if (clipboardManager.HasPrimaryClip
                && clipboardManager.PrimaryClipDescription.HasMimeType(ClipDescription.MimeTypeTextPlain))
            {
                return clipboardManager.PrimaryClip.GetItemAt(0).Text;
            }
            return null;
        }

        public string ConvertLicenseData(string data)
        {
            // JSON input: each code in codeList gets its scheme restored and the object is
            // serialised again.
            if (data.StartsWith("{\"sn\":"))
            {
                try
                {
                    var response = JsonConvert.DeserializeObject<DownloadEntitlementResponse>(data);
                    response.CodeList = response.CodeList.Select(code => AddMissedPrefix(code)).ToList();
                    return JsonConvert.SerializeObject(response);
                }
                // Text that only starts like the JSON form (broken, or without a codeList) is no licence either.
                catch (Exception e) when (e is JsonException or ArgumentNullException)
                {
                    return null;
                }
            }

            // Otherwise the text is treated as one license URI or as a bracketed JSON-style array
            // of codes.
            data = AddMissedPrefix(data);
            
            if ((data.StartsWith("license") || (data.StartsWith("[\"") && data.EndsWith("\"]"))) && global::Android.Net.Uri.Parse(data) is global::Android.Net.Uri uri) 
            {
                var values = "{\"sn\":\"" + uri.GetQueryParameter("serial") + "\",\"codeList\":";
                if (data.StartsWith("[\"") && data.EndsWith("\"]"))
                    values += data + "}";
                else
                    values += "[\"" + data + "\"]}";

                return values;
            }
            // Text that matches neither form yields null.
            return null;
        }

        public string AddMissedPrefix(string data)
        {
            Dictionary<string, string> matches = new Dictionary<string, string>()
            {
                { "://brimeto.com", "license" },
                { "brimeto.com", "license://" },
                { "//brimeto.com", "license:" }
            };

            var startsWith = matches.Keys.FirstOrDefault(p => data.StartsWith(p));
            if (startsWith != null)
                data = matches[startsWith] + data;

            return data;
        }

        public LicenseModel ConvertUriToLicenseModel(string codeList)
        {
            global::Android.Net.Uri licenseUri = global::Android.Net.Uri.Parse(codeList);
            LicenseModel license = new LicenseModel();

            try
            {
                // A missing serial throws IllegalArgumentException, and a missing version or start
                // makes int.Parse or long.Parse throw, so all three parameters are required.
                string serial = licenseUri.GetQueryParameter(SERIAL);
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("---------  The serial in the uri - " + serial);
                if (serial == null)
                {
                    throw new Java.Lang.IllegalArgumentException("License must contain a serial number");
                }

                var licenseModel = new LicenseModel();

                licenseModel.LicenseName = licenseUri.GetQueryParameter(NAME);
                licenseModel.LicenseType = licenseUri.GetQueryParameter(CATEGORY);
                licenseModel.Version = int.Parse(licenseUri.GetQueryParameter(VERSION));
                // Issuer is the URI host and the permission is the path without its leading slash,
                // e.g. path "/pro" gives "pro".
                licenseModel.Issuer = licenseUri.Host;
                licenseModel.LicensePermission = licenseUri.Path.Substring(1);
                licenseModel.LicenseCode = licenseUri.ToString();
                licenseModel.Unit = (licenseUri.GetQueryParameter(UNIT));
                licenseModel.StartDate = long.Parse(licenseUri.GetQueryParameter(START));

                // stop and desc are optional; when absent their fields keep their defaults.
                if (licenseUri.GetQueryParameter(STOP) != null)
                {
                    licenseModel.EndDate = long.Parse(licenseUri.GetQueryParameter(STOP));
                }

                if (licenseUri.GetQueryParameter(DESC) != null)
                {
                    licenseModel.Desc = licenseUri.GetQueryParameter(DESC);
                }

                licenseModel.LicenseType = licenseUri.GetQueryParameter(CATEGORY);

                licenseModel.SerialNumber = licenseUri.GetQueryParameter(SERIAL);

                // Insertion time is milliseconds since the Unix epoch, computed from DateTime.Now.
                licenseModel.InsertedAt = (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;

                return licenseModel;
            }
            catch (Exception ex)
            {
                // Any failure propagates to the caller, so no partly filled model is returned.
                throw ex;
            }
        }

        public void RequestCameraPermission(Delegate cameraPermissionDelegate)
        {
            // Stored before the check so the same delegate is used on both paths.
            CameraPermissionDelegate = cameraPermissionDelegate;
            if (PermissionsHelper.IsPermissionsGranted(global::Android.App.Application.Context, PermissionsHelper.CameraPermission))
            {
                // Already granted: the delegate is invoked at once with STATE_PERMISSION_GRANTED,
                // without any prompt.
                CameraPermissionDelegate?.DynamicInvoke(PermissionState.STATE_PERMISSION_GRANTED);
            }
            else
            {
                // Otherwise the request goes through PermissionsHelper with the camera request
                // code and the delegate.
                PermissionsHelper.RequestPermissions(Platform.CurrentActivity, PermissionsHelper.CameraPermission, (int)PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_CAMERA, CameraPermissionDelegate);
            }

        }
    }
}
