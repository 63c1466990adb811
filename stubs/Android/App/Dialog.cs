// Stand-in for Android.App.Dialog, AlertDialog (with its Builder) and ProgressDialog: a shown dialog is an
// OpenRequest the user answers with a button (and, for a dialog holding an entry, the text typed first).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private OpenRequest request;
        private string title;

        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        internal bool Cancelable { get; private set; } = true;

        public virtual void SetTitle(string title)
        {
            this.title = title;
            Refresh();
        }

        public virtual void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            request = new OpenRequest { Kind = "dialog", Answer = Answer };
            Fill(request);
            PhoneHost.AddOpen(request);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            PhoneHost.RemoveOpen(request);
            request = null;
        }

        public virtual void Cancel() => Dismiss();

        /// <summary>Writes what the dialog shows into its request.</summary>
        internal virtual void Fill(OpenRequest open) => open.Title = title;

        /// <summary>Takes the user's answer; false when no enabled button has that text.</summary>
        internal virtual bool Answer(string button, string text) => false;

        /// <summary>Shows the dialog's changed contents.</summary>
        internal void Refresh()
        {
            var open = request;
            if (open == null)
                return;
            lock (PhoneHost.Open)
            {
                open.Lines.Clear();
                open.Buttons.Clear();
                Fill(open);
            }
            PhoneHost.Changed();
        }
    }

    public class AlertDialog : Dialog
    {
        private readonly Button[] buttons;
        private readonly EventHandler<DialogClickEventArgs>[] handlers = new EventHandler<DialogClickEventArgs>[3];
        private string message;
        private View view;

        protected internal AlertDialog(Context context) : base(context)
        {
            buttons = Enumerable.Range(0, 3).Select(_ => new Button(context) { Visibility = ViewStates.Gone, Changed = Refresh }).ToArray();
        }

        /// <summary>The dialog's button (DialogButtonType value), there once the dialog is shown.</summary>
        public Button GetButton(int whichButton) => IsShowing ? buttons[-whichButton - 1] : null;

        public void SetMessage(string message)
        {
            this.message = message;
            Refresh();
        }

        public void SetView(View view)
        {
            this.view = view;
            view.Changed = Refresh;
            Refresh();
        }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = buttons[-whichButton - 1];
            button.Text = text;
            button.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
            handlers[-whichButton - 1] = handler;
        }

        internal override void Fill(OpenRequest open)
        {
            base.Fill(open);
            open.Message = message;
            if (view != null && view.Visibility == ViewStates.Visible)
                view.Describe(open.Lines);
            open.Buttons.AddRange(ViewButtons().Select(b => b.Text));
            open.Buttons.AddRange(buttons.Where(b => b.Visibility == ViewStates.Visible && b.Enabled).Select(b => b.Text));
        }

        /// <summary>Sets the text of the dialog's entry (when given), then presses the named button: a dialog button
        /// calls its handler and closes the dialog, a button of the dialog's view is clicked.</summary>
        internal override bool Answer(string button, string text)
        {
            if (text != null && FindViews<EditText>(view).FirstOrDefault() is EditText entry)
                entry.Text = text;
            for (var i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Visibility == ViewStates.Visible && buttons[i].Enabled && Matches(buttons[i], button))
                {
                    handlers[i]?.Invoke(this, new DialogClickEventArgs(-i - 1));
                    Dismiss();
                    return true;
                }
            }
            var pressed = ViewButtons().FirstOrDefault(b => Matches(b, button));
            if (pressed == null)
                return false;
            pressed.PerformClick();
            return true;
        }

        private static bool Matches(Button b, string text) => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase);

        private IEnumerable<Button> ViewButtons()
            => view == null || view.Visibility != ViewStates.Visible ? Enumerable.Empty<Button>() : FindViews<Button>(view).Where(b => b.Enabled);

        /// <summary>The visible views of a type under a view, in layout order.</summary>
        private static IEnumerable<T> FindViews<T>(View root) where T : View
        {
            if (root == null || root.Visibility != ViewStates.Visible)
                yield break;
            if (root is T found)
                yield return found;
            if (root is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in FindViews<T>(group.GetChildAt(i)))
                        yield return child;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialog;

            public Builder(Context context) : this(new AlertDialog(context))
            {
            }

            /// <summary>For a builder of a dialog of another kind (the AppCompat one).</summary>
            protected Builder(AlertDialog dialog)
            {
                this.dialog = dialog;
            }

            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
            public Builder SetView(View view) { dialog.SetView(view); return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Positive, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Negative, text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Neutral, text, handler); return this; }
            /// <summary>
            /// Create hands back the one dialog this builder fills, so a second call gives the same
            /// object; Android's Builder.create makes a new AlertDialog on each call. Show here
            /// likewise shows that same dialog.
            /// </summary>
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    /// <summary>
    /// This stub shows only what an AlertDialog shows, with no spinner or progress bar, unlike
    /// Android's ProgressDialog.
    /// </summary>
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }
    }
}
