// Stand-in for Android.Views.LayoutInflater and InflateException: builds views from a layout file of the app's
// resources (its elements name Android.Widget/Android.Views classes; android:id, android:text and
// android:visibility are read).
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(Context.Resources.Layout(resource).Root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            // When the view is not attached, root is ignored here, whereas Android still uses it
            // to build the returned view's layout parameters.
            return view;
        }

        private View Create(XElement element)
        {
            var name = element.Name.LocalName;
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(name.Contains('.') ? name : "Android.Widget." + name) ?? (name.Contains('.') ? null : a.GetType("Android.Views." + name)))
                .FirstOrDefault(t => t != null && typeof(View).IsAssignableFrom(t))
                ?? throw new InflateException("Binary XML file: Error inflating class " + name);
            var view = (View)Activator.CreateInstance(type, Context);

            var resources = Context.Resources;
            if (element.Attribute(AndroidNs + "id") is XAttribute id)
                view.Id = resources.IdOf(id.Value);
            if (element.Attribute(AndroidNs + "text") is XAttribute text && view is TextView textView)
                textView.Text = resources.Resolve(text.Value);
            if (element.Attribute(AndroidNs + "visibility") is XAttribute visibility)
                view.Visibility = visibility.Value switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };

            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Create(child));
            else if (element.HasElements)
                throw new InflateException("Binary XML file: " + name + " cannot hold views");
            return view;
        }
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }
    }
}
