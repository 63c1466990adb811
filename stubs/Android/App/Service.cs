// Stand-in for Android.App.Service: an app component started by Context.StartService and kept running (one
// instance per class) until stopped; its lifecycle runs on the UI thread as on Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public abstract class Service : ContextWrapper
    {
        private static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service>();
        private static int lastStartId;

        protected Service()
        {
        }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public virtual void OnCreate() { }

        [return: GeneratedEnum]
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnDestroy() { }

        /// <summary>The services running now.</summary>
        internal static List<Service> Running()
        {
            lock (running) return running.Values.ToList();
        }

        /// <summary>The running instance of a service class, created (OnCreate) when there is none.</summary>
        internal static Service Get(Type type)
        {
            Service service;
            lock (running)
            {
                if (running.TryGetValue(type, out service))
                    return service;
                service = (Service)Activator.CreateInstance(type);
                running[type] = service;
            }
            service.OnCreate();
            return service;
        }

        internal static void Start(Type type, Intent intent)
        {
            // One counter serves every service class here, so the startId a service sees can jump
            // between its starts. Android numbers the starts of each service on its own.
            var startId = System.Threading.Interlocked.Increment(ref lastStartId);
            PhoneHost.PostToUiThread(() => Get(type).OnStartCommand(intent, 0, startId));
        }

        internal static bool Stop(Type type)
        {
            Service service;
            lock (running)
            {
                if (!running.Remove(type, out service))
                    return false;
            }
            PhoneHost.PostToUiThread(service.OnDestroy);
            return true;
        }
    }

    public class ActivityManager : Java.Lang.Object
    {
        internal static readonly ActivityManager Instance = new ActivityManager();

        private ActivityManager()
        {
        }

        /// <summary>The app's running services (all in the app's process).</summary>
        public virtual IList<RunningServiceInfo> GetRunningServices(int maxNum)
            => Service.Running().Take(maxNum).Select(s => new RunningServiceInfo
            {
                Process = s.PackageName,
                Service = new ComponentName(s, s.GetType()),
            }).ToList();

        public class RunningServiceInfo : Java.Lang.Object
        {
            public string Process { get; set; }
            public ComponentName Service { get; set; }
        }
    }
}
