// Stand-in for the Android.Widget views a layout inflates (TextView, EditText, Button, LinearLayout): their text,
// input type, keyboard action label, input filters and text watchers; and Toast.
using System.Collections.Generic;
using Android.Content;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        private readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        private IInputFilter[] filters = new IInputFilter[0];
        private string text = "";

        public TextView(Context context) : base(context)
        {
        }

        /// <summary>Setting the text runs it through the input filters and tells the text watchers, as setText does.</summary>
        public virtual string Text
        {
            get => text;
            set
            {
                var newText = value ?? "";
                foreach (var filter in filters)
                {
                    var filtered = filter.FilterFormatted(new Java.Lang.String(newText), 0, newText.Length, new SpannedString(""), 0, 0);
                    if (filtered != null)
                        newText = filtered.ToString();
                }
                var old = text;
                foreach (var watcher in watchers.ToArray())
                    watcher.BeforeTextChanged(new Java.Lang.String(old), 0, old.Length, newText.Length);
                text = newText;
                foreach (var watcher in watchers.ToArray())
                    watcher.OnTextChanged(new Java.Lang.String(newText), 0, old.Length, newText.Length);
                var editable = new SpannableStringBuilder(newText);
                foreach (var watcher in watchers.ToArray())
                    watcher.AfterTextChanged(editable);
                Invalidate();
            }
        }

        public virtual InputTypes InputType { get; set; } = InputTypes.ClassText;

        /// <summary>The label of the keyboard's action key while the view has focus.</summary>
        public virtual string ImeActionLabel { get; private set; }

        /// <summary>
        /// The action id is dropped and only the label is kept, unlike Android, which keeps the id
        /// too for the keyboard's action key.
        /// </summary>
        public virtual void SetImeActionLabel(string label, [Android.Runtime.GeneratedEnum] Android.Views.InputMethods.ImeAction actionId) => ImeActionLabel = label;

        public virtual void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);

        public virtual void SetFilters(IInputFilter[] filters) => this.filters = filters ?? new IInputFilter[0];

        internal override void Describe(List<string> lines)
        {
            if (text.Length > 0)
                lines.Add(text);
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        internal override void Describe(List<string> lines)
            => lines.Add("[" + ((InputType & InputTypes.TextVariationPassword) != 0 ? new string('*', Text.Length) : Text) + "]");
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        internal override void Describe(List<string> lines)
            => lines.Add("(" + Text + ")" + (Selected ? " selected" : "") + (Enabled ? "" : " disabled"));
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A short message the phone prints (PhoneHost.ShowToast).</summary>
    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Context and duration are ignored and only the text is kept, unlike Android, which shows
        /// the toast for a short or long time according to the duration.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public virtual void Show() => Runtime.PhoneHost.ShowToast(text);
    }
}
