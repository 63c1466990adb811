// Stand-in seam: how the Android stand-ins in stubs/Android reach the stand-in phone (stubs/Phone), which plays
// the operating system. The phone sets these hooks at start; the Android stand-ins call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Android.App;
using Android.Content;
using Android.Service.Notification;

namespace Android.Runtime
{
    public static class PhoneHost
    {
        private static JsonObject settings = new JsonObject();
        private static HashSet<string> granted;
        private static HashSet<string> listenerPackages;

        /// <summary>The phone's settings file (stubs/Phone/phone.json), read by the phone at start.</summary>
        public static JsonObject Settings
        {
            get => settings;
            set
            {
                settings = value ?? new JsonObject();
                granted = null;
                listenerPackages = null;
                lock (Denials) Denials.Clear();
            }
        }

        /// <summary>The app's private data folder.</summary>
        public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "shifter-phone");

        /// <summary>Runs an action on the UI thread (MAUI's dispatcher and Android's main Looper).</summary>
        public static Action<Action> PostToUiThread { get; set; } = action => action();

        /// <summary>Starts the activity an intent names, or what the system does for its action; requestCode is -1
        /// unless started for a result. The first argument is null when a non-activity context starts it.</summary>
        public static Action<Activity, Intent, int> StartActivity { get; set; }

        /// <summary>An activity called Finish: the phone takes it off its stack.</summary>
        public static Action<Activity> FinishActivity { get; set; } = activity => { };

        /// <summary>What is open over the page (dialog, permission request, file chooser...), newest last.</summary>
        public static List<OpenRequest> Open { get; } = new List<OpenRequest>();

        /// <summary>Called after something was added to or removed from Open, or an open dialog changed.</summary>
        public static Action Changed { get; set; } = () => { };

        /// <summary>Shows a toast.</summary>
        public static Action<string> ShowToast { get; set; } = text => Console.WriteLine("toast: " + text);

        /// <summary>The notifications on the status bar, oldest first.</summary>
        public static List<StatusBarNotification> Notifications { get; } = new List<StatusBarNotification>();

        public static void AddOpen(OpenRequest request)
        {
            lock (Open) Open.Add(request);
            Changed();
        }

        public static void RemoveOpen(OpenRequest request)
        {
            lock (Open) Open.Remove(request);
            Changed();
        }

        /// <summary>Runs an activity's lifecycle step as Android does: "create" (with its Intent set first),
        /// "start", "resume", "pause", "stop", "destroy".</summary>
        public static void Lifecycle(Activity activity, string step) => activity.Dispatch(step);

        /// <summary>Hands an activity the result of one it started for a result.</summary>
        public static void ActivityResult(Activity activity, int requestCode, Result resultCode, Intent data)
            => PostToUiThread(() => activity.DispatchResult(requestCode, resultCode, data));

        /// <summary>Holds the NFC beacon (settings "nfc": {"beacon": file}) to the phone; false when NFC is off or no
        /// activity in front reads tags. Returns once the app has read the tag.</summary>
        public static bool HoldNfcTag() => Android.Nfc.NfcAdapter.TagHeld();

        /// <summary>The permissions the user has granted; at start the settings' "permissions" array.</summary>
        public static HashSet<string> GrantedPermissions
            => granted ??= new HashSet<string>(ReadStrings("permissions"));

        /// <summary>The packages allowed to listen to notifications; at start the settings' "notificationListeners" array.</summary>
        public static HashSet<string> EnabledListenerPackages
            => listenerPackages ??= new HashSet<string>(ReadStrings("notificationListeners"));

        /// <summary>Posts (or replaces) a package's notification and tells the enabled listener services.</summary>
        public static void PostNotification(string package, int id, Notification notification)
        {
            var posted = new StatusBarNotification(package, id, notification);
            lock (Notifications)
            {
                Notifications.RemoveAll(n => n.PackageName == package && n.Id == id);
                Notifications.Add(posted);
            }
            Changed();
            PostToUiThread(() => { foreach (var listener in NotificationListenerService.Connected()) listener.OnNotificationPosted(posted); });
        }

        /// <summary>Removes a package's notification and tells the enabled listener services.</summary>
        public static void CancelNotification(string package, int id)
        {
            List<StatusBarNotification> removed;
            lock (Notifications)
            {
                removed = Notifications.Where(n => n.PackageName == package && n.Id == id).ToList();
                Notifications.RemoveAll(removed.Contains);
            }
            if (removed.Count == 0)
                return;
            Changed();
            PostToUiThread(() => { foreach (var listener in NotificationListenerService.Connected()) foreach (var n in removed) listener.OnNotificationRemoved(n); });
        }

        /// <summary>How often the user denied each permission (after two, Android stops asking).</summary>
        internal static Dictionary<string, int> Denials { get; } = new Dictionary<string, int>();

        private static IEnumerable<string> ReadStrings(string key)
            => (Settings[key] as JsonArray)?.Select(node => node?.GetValue<string>()).Where(s => s != null) ?? Enumerable.Empty<string>();
    }

    /// <summary>One thing open on the screen that the user answers with the phone's "answer" command.</summary>
    public class OpenRequest
    {
        /// <summary>"dialog", "permission", "file chooser", "share chooser"...</summary>
        public string Kind { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        /// <summary>Extra lines the screen prints (a dialog's views: text, "[entry text]", "(button)"...).</summary>
        public List<string> Lines { get; } = new List<string>();
        public List<string> Buttons { get; } = new List<string>();
        /// <summary>Takes the user's answer: the button and, for text or a path, the text. Returns false when refused.</summary>
        public Func<string, string, bool> Answer { get; set; }
    }
}
