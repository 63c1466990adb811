// Stand-in for Android.Views.View, ViewGroup, IViewParent and ViewStates: the views of an inflated layout, their
// ids, visibility, enabled/selected state and clicks. A change tells the dialog showing them (PhoneHost.Changed).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public interface IViewParent
    {
    }

    public class View : Java.Lang.Object
    {
        private ViewStates visibility;
        private bool enabled = true;
        private bool selected;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public virtual int Id { get; set; } = -1;

        public IViewParent Parent { get; internal set; }

        public virtual ViewStates Visibility { get => visibility; set { visibility = value; Invalidate(); } }

        public virtual bool Enabled { get => enabled; set { enabled = value; Invalidate(); } }

        public virtual bool Selected { get => selected; set { selected = value; Invalidate(); } }

        public virtual Android.Content.Res.ColorStateList BackgroundTintList { get; set; }

        public event EventHandler Click;

        /// <summary>Calls the click handlers; false when there are none.</summary>
        public virtual bool PerformClick()
        {
            if (Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public T FindViewById<T>(int id) where T : View => FindView(id) as T;

        /// <summary>Redraws the view: whoever shows the top view hears of the change.</summary>
        public virtual void Invalidate()
        {
            var top = this;
            while (top.Parent is View parent)
                top = parent;
            top.Changed?.Invoke();
        }

        /// <summary>Set on the top view by what shows it (a dialog).</summary>
        internal Action Changed { get; set; }

        internal virtual View FindView(int id) => Id == id ? this : null;

        /// <summary>Adds a line for each visible view the user sees: its text, "[entry text]", "(button)".</summary>
        internal virtual void Describe(List<string> lines)
        {
        }
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child)
        {
            children.Add(child);
            child.Parent = this;
            Invalidate();
        }

        internal override View FindView(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in children)
                if (child.FindView(id) is View found)
                    return found;
            return null;
        }

        internal override void Describe(List<string> lines)
        {
            foreach (var child in children)
                if (child.Visibility == ViewStates.Visible)
                    child.Describe(lines);
        }
    }
}
