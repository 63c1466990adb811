// Stand-in for Android.Content.Intent, ComponentName and ActivityFlags: a request to start an activity or service,
// or a broadcast, with its action, data, type, categories and extras.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        ClearTask = 0x8000,
        ClearTop = 0x4000000,
        MultipleTask = 0x8000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000,
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionSend = "android.intent.action.SEND";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly List<string> categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public virtual string Action { get; set; }
        public virtual Android.Net.Uri Data { get; private set; }
        public virtual string Type { get; private set; }
        public virtual ActivityFlags Flags { get; set; }
        public virtual ComponentName Component { get; private set; }
        public virtual ICollection<string> Categories => categories.Count == 0 ? null : categories;
        /// <summary>The extras, or null when none were put.</summary>
        public virtual Bundle Extras { get; private set; }

        public virtual Intent SetAction(string action) { Action = action; return this; }
        public virtual Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public virtual Intent SetType(string type) { Type = type; Data = null; return this; }
        /// <summary>
        /// Duplicates are kept here; Android stores categories in a set, so adding one twice has no
        /// effect.
        /// </summary>
        public virtual Intent AddCategory(string category) { categories.Add(category); return this; }
        public virtual Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public virtual Intent PutExtra(string name, string value) => Put(name, value);
        public virtual Intent PutExtra(string name, int value) => Put(name, value);
        public virtual Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public virtual string GetStringExtra(string name) => Extras?.GetString(name);
        public virtual int GetIntExtra(string name, int defaultValue) => Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);
        public virtual Java.Lang.Object GetParcelableExtra(string name) => Extras?.GetParcelable(name) as Java.Lang.Object;

        /// <summary>An ACTION_CHOOSER intent that lets the user pick the app that handles the target.</summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            if (title != null)
                chooser.PutExtra(ExtraTitle, title);
            // Only the read and write grants are carried to the chooser; Android's createChooser
            // also copies the persistable and prefix grant flags and the target's clip data.
            if ((target.Flags & (ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission)) != 0)
                chooser.AddFlags(target.Flags & (ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission));
            return chooser;
        }

        private Intent Put(string name, object value)
        {
            (Extras ??= new Bundle()).Put(name, value);
            return this;
        }

        public override string ToString()
            => "Intent { " + (Action != null ? "act=" + Action + " " : "") + (categories.Count > 0 ? "cat=[" + string.Join(",", categories) + "] " : "")
               + (Data != null ? "dat=" + Data + " " : "") + (Type != null ? "typ=" + Type + " " : "")
               + (Component != null ? "cmp=" + Component.PackageName + "/" + Component.ClassName + " " : "") + "}";
    }

    /// <summary>Names an app component: its package and class (here the class's full name).</summary>
    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public ComponentName(Context pkg, Type cls) : this(pkg?.PackageName, cls.FullName)
        {
            Type = cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }

        /// <summary>The managed class, when the component was named by its type.</summary>
        internal Type Type { get; }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}
