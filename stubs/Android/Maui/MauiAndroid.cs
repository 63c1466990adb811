// Stand-in for MAUI's Android-only members: MauiApplication (builds the MAUI app when Android creates the
// application), MauiAppCompatActivity, and Platform.CurrentActivity / Platform.AppContext (C# 14 static extension
// members on Microsoft.Maui.ApplicationModel.Platform; the current activity is the one last created or resumed).
using System;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
            Current = this;
            IPlatformApplication.Current = this;
        }

        public static MauiApplication Current { get; private set; }

        public IServiceProvider Services { get; protected set; }

        public IApplication Application { get; protected set; }

        protected abstract MauiApp CreateMauiApp();

        /// <summary>Builds the MAUI app and creates its Application.</summary>
        public override void OnCreate()
        {
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class AndroidPlatform
    {
        private static Android.App.Activity current;

        internal static Android.App.Activity Current => current;

        internal static void SetCurrentActivity(Android.App.Activity activity) => current = activity;

        internal static void ForgetActivity(Android.App.Activity activity)
        {
            if (current == activity)
                current = null;
        }

        extension(Platform)
        {
            public static Android.App.Activity CurrentActivity => current;

            public static Android.Content.Context AppContext => Android.App.Application.Context;
        }
    }
}
