// Stand-in for Android.App.Activity: one screen of the app. The phone drives its lifecycle (PhoneHost.Lifecycle),
// starts what it asks for (PhoneHost.StartActivity) and hands back results; a permission request is an OpenRequest.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public class Activity : ContextWrapper
    {
        private Window window;
        private bool permissionRequestOpen;

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        /// <summary>The intent that started this activity.</summary>
        public virtual Intent Intent { get; set; }

        public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public virtual Window Window => window ??= new Window(this);

        /// <summary>
        /// These bodies are empty, so a subclass that skips the base call goes unnoticed, while
        /// Android throws SuperNotCalledException in that case.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        /// <summary>Back pressed: the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();

        public virtual void Finish() => PhoneHost.FinishActivity(this);

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null));

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public virtual T FindViewById<T>(int id) where T : View => Window.DecorView?.FindViewById<T>(id);

        public override void StartActivity(Intent intent) => StartActivityForResult(intent, -1);

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            if (PhoneHost.StartActivity == null)
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            PhoneHost.StartActivity(this, intent, requestCode);
        }

        public void RunOnUiThread(Action action) => PhoneHost.PostToUiThread(action);

        /// <summary>Asks the user for the permissions not yet granted (one Allow/Deny request) unless each was denied
        /// twice already; the answer comes to OnRequestPermissionsResult on the UI thread. While a request is open, a
        /// second one is cancelled at once (empty results), as Android does.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            if (permissionRequestOpen)
            {
                OnRequestPermissionsResult(requestCode, new string[0], new Permission[0]);
                return;
            }
            void Report() => PhoneHost.PostToUiThread(() =>
            {
                permissionRequestOpen = false;
                OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => CheckSelfPermission(p)).ToArray());
            });

            List<string> asked;
            lock (PhoneHost.Denials)
                asked = permissions.Where(p => CheckSelfPermission(p) != Permission.Granted && PhoneHost.Denials.GetValueOrDefault(p) < 2).ToList();
            permissionRequestOpen = true;
            if (asked.Count == 0)
            {
                Report();
                return;
            }
            var request = new OpenRequest { Kind = "permission", Title = "Allow the app to use:" };
            request.Lines.AddRange(asked);
            request.Buttons.AddRange(new[] { "Allow", "Deny" });
            request.Answer = (button, text) =>
            {
                var allow = string.Equals(button, "Allow", StringComparison.OrdinalIgnoreCase);
                if (!allow && !string.Equals(button, "Deny", StringComparison.OrdinalIgnoreCase))
                    return false;
                if (allow)
                    lock (PhoneHost.GrantedPermissions) PhoneHost.GrantedPermissions.UnionWith(asked);
                else
                    lock (PhoneHost.Denials) asked.ForEach(p => PhoneHost.Denials[p] = PhoneHost.Denials.GetValueOrDefault(p) + 1);
                PhoneHost.RemoveOpen(request);
                Report();
                return true;
            };
            PhoneHost.AddOpen(request);
        }

        /// <summary>True when the user denied the permission once (and so may be told why it is needed).</summary>
        public virtual bool ShouldShowRequestPermissionRationale(string permission)
        {
            lock (PhoneHost.Denials) return CheckSelfPermission(permission) != Permission.Granted && PhoneHost.Denials.GetValueOrDefault(permission) == 1;
        }

        /// <summary>One lifecycle step, as Android's ActivityThread runs it.</summary>
        internal void Dispatch(string step)
        {
            switch (step)
            {
                case "create":
                    Microsoft.Maui.ApplicationModel.AndroidPlatform.SetCurrentActivity(this);
                    // savedInstanceState is always null, so no state is ever restored. Android
                    // passes the saved Bundle when it recreates an activity.
                    OnCreate(null);
                    break;
                case "start":
                    OnStart();
                    break;
                case "resume":
                    Microsoft.Maui.ApplicationModel.AndroidPlatform.SetCurrentActivity(this);
                    OnResume();
                    break;
                case "pause":
                    OnPause();
                    break;
                case "stop":
                    OnStop();
                    break;
                case "destroy":
                    OnDestroy();
                    Microsoft.Maui.ApplicationModel.AndroidPlatform.ForgetActivity(this);
                    break;
                default:
                    throw new ArgumentException("Unknown lifecycle step " + step, nameof(step));
            }
        }

        internal void DispatchResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }
}
