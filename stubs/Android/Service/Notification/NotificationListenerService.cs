// Stand-in for Android.Service.Notification.NotificationListenerService and StatusBarNotification: while the
// user allows the app's package to listen (PhoneHost.EnabledListenerPackages), the system binds the app's
// listener service and tells it of each notification posted or removed on the phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Service.Notification
{
    /// <summary>
    /// Connected returns nothing unless the app's package may listen; otherwise it gets each
    /// concrete subclass in the app's assembly through Get and calls OnListenerConnected only when
    /// it first enters the static set.
    /// </summary>
    public abstract class NotificationListenerService : Android.App.Service
    {
        private static readonly HashSet<NotificationListenerService> connected = new HashSet<NotificationListenerService>();

        protected NotificationListenerService()
        {
        }

        protected NotificationListenerService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Null in this stub; Android's OnBind returns the binder notifications arrive through.
        /// </summary>
        public override IBinder OnBind(Intent intent) => null;

        public virtual void OnListenerConnected() { }

        public virtual void OnNotificationPosted(StatusBarNotification sbn) { }

        public virtual void OnNotificationRemoved(StatusBarNotification sbn) { }

        /// <summary>The app's listener services when its package may listen, bound (created) on first use.</summary>
        internal static IEnumerable<NotificationListenerService> Connected()
        {
            var app = Android.App.Application.Context;
            if (app == null || !PhoneHost.EnabledListenerPackages.Contains(app.PackageName))
                return Enumerable.Empty<NotificationListenerService>();
            var listeners = new List<NotificationListenerService>();
            foreach (var type in app.GetType().Assembly.GetTypes().Where(t => typeof(NotificationListenerService).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var listener = (NotificationListenerService)Get(type);
                bool added;
                lock (connected) added = connected.Add(listener);
                if (added)
                    listener.OnListenerConnected();
                listeners.Add(listener);
            }
            return listeners;
        }
    }

    public class StatusBarNotification : Java.Lang.Object, IParcelable
    {
        public StatusBarNotification(string package, int id, Android.App.Notification notification)
        {
            PackageName = package;
            Id = id;
            Notification = notification;
        }

        public string PackageName { get; }
        public int Id { get; }
        public Android.App.Notification Notification { get; }

        public override string ToString() => PackageName + ": " + Notification;
    }
}
