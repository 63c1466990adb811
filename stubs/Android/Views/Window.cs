// Stand-in for Android.Views.Window, WindowManagerLayoutParams and WindowManagerFlags: an activity's window, its
// flags (keep screen on...) and its content view.
using System;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        Secure = 0x2000,
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }

        public virtual WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        /// <summary>The window's top view: here the content view the activity set.</summary>
        public virtual View DecorView { get; private set; }

        public virtual void SetContentView(View view) => DecorView = view;

        public virtual void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
            => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
    }
}
