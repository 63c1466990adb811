using Android.App;
using Android.Service.Notification;
using Shifter.DependencyInterface;
using static Shifter.ViewModels.UpdatePageViewModel;

namespace ShifterApp.Platforms.Utils
{
    /// <summary>
    /// Follows a firmware file sent through Android's Bluetooth share by reading the share's
    /// notifications: its progress bar while sending, then "Sent ..." or "... not sent" in its
    /// English text. The delegate is static, so every instance serves the one set last.
    /// </summary>
    [Service(Label = "NotificationService", Permission = "android.permission.BIND_NOTIFICATION_LISTENER_SERVICE", Exported = true)]
    [IntentFilter(new[] { "android.service.notification.NotificationListenerService" })]
    public class NotificationService : NotificationListenerService, IFirmwareProgress
    {
        private const string BLUETOOTH_SHARE_PACKAGE = "com.android.bluetooth";
        private static Delegate ProgressDelegate;
        private static string FileName;

        public void SetProgressDelegate(Delegate progressDelegate, string fileName = null)
        {
            ProgressDelegate = progressDelegate;
            FileName = fileName;
        }

        public override void OnNotificationPosted(StatusBarNotification sbn)
        {
            if (ProgressDelegate == null || sbn?.PackageName != BLUETOOTH_SHARE_PACKAGE)
                return;
            var extras = sbn.Notification.Extras;
            string text = extras.GetCharSequence(Notification.ExtraTitle) + " " + extras.GetCharSequence(Notification.ExtraText);
            // A share of another file is not this update.
            if (FileName != null && !text.Contains(FileName))
                return;
            int progressMax = extras.GetInt(Notification.ExtraProgressMax);
            ProgressStatus status;
            int progress = 0;
            if (text.Contains("not sent", StringComparison.OrdinalIgnoreCase) || text.Contains("failed", StringComparison.OrdinalIgnoreCase))
            {
                status = ProgressStatus.STATUS_FAILURE;
            }
            else if (text.Contains("sent", StringComparison.OrdinalIgnoreCase))
            {
                status = ProgressStatus.STATUS_SUCCESS;
                progress = 100;
            }
            else if (progressMax > 0)
            {
                status = ProgressStatus.STATUS_UPLOADING;
                progress = extras.GetInt(Notification.ExtraProgress) * 100 / progressMax;
            }
            else
            {
                return;
            }
            Delegate progressDelegate = ProgressDelegate;
            MainThread.BeginInvokeOnMainThread(() => progressDelegate.DynamicInvoke(status, progress));
        }
    }
}
