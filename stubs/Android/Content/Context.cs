// Stand-in for Android.Content.Context and ContextWrapper: the app's handle to the phone's system services, resources,
// broadcasts, started services and permissions.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string ClipboardService = "clipboard";
        public const string NotificationService = "notification";

        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> receivers = new();
        private static PackageManager packageManager;
        private ContentResolver contentResolver;

        public virtual Context ApplicationContext => Application.Context;

        /// <summary>The package the app's manifest names.</summary>
        public virtual string PackageName => Resources.App.PackageName;

        public virtual Resources Resources => Resources.App;

        public virtual PackageManager PackageManager => packageManager ??= new PackageManager();

        public virtual ContentResolver ContentResolver => contentResolver ??= new ContentResolver(this);

        /// <summary>The system service by name ("activity", "clipboard", "notification"); null for one the phone lacks.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ActivityService: return ActivityManager.Instance;
                case ClipboardService: return ClipboardManager.Instance;
                case NotificationService: return new NotificationManager(PackageName);
                default: return null;
            }
        }

        public virtual void StartActivity(Intent intent)
        {
            if (PhoneHost.StartActivity == null)
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            PhoneHost.StartActivity(this as Activity, intent, -1);
        }

        /// <summary>Starts (or hands a new start to) the service the explicit intent names.</summary>
        public virtual ComponentName StartService(Intent service)
        {
            var type = service?.Component?.Type ?? throw new Java.Lang.IllegalArgumentException("Service Intent must be explicit: " + service);
            Android.App.Service.Start(type, service);
            return service.Component;
        }

        public virtual bool StopService(Intent name)
        {
            var type = name?.Component?.Type ?? throw new Java.Lang.IllegalArgumentException("Service Intent must be explicit: " + name);
            return Android.App.Service.Stop(type);
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers.Add((receiver, filter, this));
            // Always returns null; Android returns the current sticky broadcast that matches the
            // filter, if there is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                if (receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        /// <summary>Delivers the intent to every registered receiver whose filter takes its action, on the UI thread.</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> matching;
            // Receivers are matched by action alone; Android's filters also check the intent's
            // data, type and categories.
            lock (receivers) matching = receivers.Where(r => r.Filter.HasAction(intent.Action)).ToList();
            foreach (var r in matching)
                PhoneHost.PostToUiThread(() => r.Receiver.OnReceive(r.Context, intent));
        }

        [return: GeneratedEnum]
        public virtual Permission CheckSelfPermission(string permission)
            => PhoneHost.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
    }

    public class ContextWrapper : Context
    {
    }
}
