// Stand-in for AndroidX.Core: ActivityCompat and ContextCompat (permissions), NotificationCompat (building a
// notification) and NotificationManagerCompat (the packages allowed to listen to notifications).
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        [return: GeneratedEnum]
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
            => activity.RequestPermissions(permissions, requestCode);

        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission)
            => activity.ShouldShowRequestPermissionRationale(permission);
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        /// <summary>
        /// This ignores the context and returns a copy of the list kept by PhoneHost, whereas
        /// AndroidX reads the enabled listeners from the system's secure settings.
        /// </summary>
        public static ICollection<string> GetEnabledListenerPackages(Context context)
        {
            lock (PhoneHost.EnabledListenerPackages) return new List<string>(PhoneHost.EnabledListenerPackages);
        }
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification notification);
        }

        public class BigTextStyle : Style
        {
            private string bigText;

            public BigTextStyle BigText(string cs)
            {
                bigText = cs;
                return this;
            }

            internal override void Apply(Notification notification) => notification.Extras.PutString(Notification.ExtraBigText, bigText);
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();
            private Style style;

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) { notification.Icon = icon; return this; }
            public Builder SetColor(int argb) { notification.Color = argb; return this; }
            public Builder SetContentTitle(string title) { notification.Extras.PutString(Notification.ExtraTitle, title); return this; }
            public Builder SetContentText(string text) { notification.Extras.PutString(Notification.ExtraText, text); return this; }
            public Builder SetStyle(Style style) { this.style = style; return this; }

            /// <summary>
            /// The indeterminate argument is ignored here, while AndroidX stores it in the
            /// notification's extras.
            /// </summary>
            public Builder SetProgress(int max, int progress, bool indeterminate)
            {
                notification.Extras.PutInt(Notification.ExtraProgressMax, max);
                notification.Extras.PutInt(Notification.ExtraProgress, progress);
                return this;
            }

            public Notification Build()
            {
                style?.Apply(notification);
                return notification;
            }
        }
    }
}
