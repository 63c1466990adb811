// Stand-in for Android.App.Notification, NotificationChannel, NotificationImportance and NotificationManager:
// notifications the app posts go to the phone's status bar (PhoneHost.PostNotification).
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Notification : Java.Lang.Object, IParcelable
    {
        public const string ExtraBigText = "android.bigText";
        public const string ExtraProgress = "android.progress";
        public const string ExtraProgressMax = "android.progressMax";
        public const string ExtraText = "android.text";
        public const string ExtraTitle = "android.title";

        public Notification()
        {
        }

        /// <summary>Title, text and progress, under the Extra* keys.</summary>
        public Bundle Extras { get; set; } = new Bundle();
        public string ChannelId { get; set; }
        /// <summary>The small icon's resource id.</summary>
        public int Icon { get; set; }
        public int Color { get; set; }

        public override string ToString()
            => Extras.GetString(ExtraTitle) + ": " + (Extras.GetString(ExtraBigText) ?? Extras.GetString(ExtraText))
               + (Extras.ContainsKey(ExtraProgressMax) ? " (" + Extras.GetInt(ExtraProgress) + "/" + Extras.GetInt(ExtraProgressMax) + ")" : "");
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, [GeneratedEnum] NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; set; }
        public NotificationImportance Importance { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        private readonly string package;

        internal NotificationManager(string package)
        {
            this.package = package;
        }

        /// <summary>
        /// This stub does not store the channel, and Notify posts a notification whatever its
        /// ChannelId. Android 8 and later keep each channel and do not show a notification whose
        /// channel was never created.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        public void Notify(int id, Notification notification) => PhoneHost.PostNotification(package, id, notification);

        public void Cancel(int id) => PhoneHost.CancelNotification(package, id);
    }
}
