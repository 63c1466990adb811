// Stand-in for Android.App.Application: the app's process-wide context, created once by the phone at start.
using System;
using Android.Runtime;

namespace Android.App
{
    public class Application : Android.Content.ContextWrapper
    {
        private static Android.Content.Context context;

        public Application()
        {
            context = this;
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        /// <summary>The application's context.</summary>
        public static Android.Content.Context Context => context;

        public virtual void OnCreate()
        {
        }
    }
}
