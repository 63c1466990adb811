/*
 * Launcher activity that shows the splash layout, then starts MainActivity from a background
 * thread after half a second; NoHistory keeps the splash out of the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Application = Android.App.Application;
using ShifterApp.Platforms.Utils;
using System.Threading;

namespace ShifterApp.Platforms.Android
{
    [Activity(Theme = "@style/MyTheme_Splash", Icon = "@drawable/icon", MainLauncher = true,
              ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, NoHistory = true)]    
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);         

            SetContentView(Resource.Layout.Splash);
            new Thread(new ThreadStart(delegate {
                // The pause runs off the UI thread, so the splash layout can draw while this
                // thread waits.
                Thread.Sleep(500);
                var intent = new Intent(Application.Context, typeof(MainActivity));
                this.StartActivity(intent);
            })).Start();
        }
    }
}
