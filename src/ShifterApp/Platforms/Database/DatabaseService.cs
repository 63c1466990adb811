using Android.App;
using Android.Content;
using Android.OS;

namespace ShifterApp.Platforms.Database
{
    /// <summary>
    /// The background service CommonUtil.IsServiceRunning looks for; it offers no binding.
    /// </summary>
    [Service]
    public class DatabaseService : Service
    {
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
    }
}
