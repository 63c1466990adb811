// Stand-in for Android.Content.ClipboardManager, ClipData and ClipDescription: the phone's one clipboard
// (the phone's "clip" command puts plain text on it through PrimaryClip).
using System.Linq;

namespace Android.Content
{
    public class ClipboardManager : Java.Lang.Object
    {
        internal static readonly ClipboardManager Instance = new ClipboardManager();
        private readonly object gate = new object();
        private ClipData primaryClip;

        private ClipboardManager()
        {
        }

        public virtual ClipData PrimaryClip
        {
            get { lock (gate) return primaryClip; }
            // Null is stored here and clears the clip, whereas Android's setPrimaryClip throws on
            // null.
            set { lock (gate) primaryClip = value; }
        }

        public virtual bool HasPrimaryClip => PrimaryClip != null;

        public virtual ClipDescription PrimaryClipDescription => PrimaryClip?.Description;
    }

    public class ClipData : Java.Lang.Object
    {
        private readonly Item[] items;

        public ClipData(ClipDescription description, Item item)
        {
            Description = description;
            items = new[] { item };
        }

        public ClipDescription Description { get; }
        public int ItemCount => items.Length;
        public Item GetItemAt(int index) => items[index];

        public static ClipData NewPlainText(string label, string text)
            => new ClipData(new ClipDescription(label, new[] { ClipDescription.MimeTypeTextPlain }), new Item(text));

        public class Item : Java.Lang.Object
        {
            public Item(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }
    }

    public class ClipDescription : Java.Lang.Object
    {
        public const string MimeTypeTextPlain = "text/plain";
        private readonly string[] mimeTypes;

        public ClipDescription(string label, string[] mimeTypes)
        {
            Label = label;
            this.mimeTypes = mimeTypes;
        }

        public string Label { get; }

        /// <summary>Whether one of the clip's types matches, where the asked type may end in "/*" or be "*/*".</summary>
        public bool HasMimeType(string mimeType) => mimeTypes.Any(t => CompareMimeTypes(t, mimeType));

        private static bool CompareMimeTypes(string concreteType, string desiredType)
        {
            if (desiredType == "*/*" || desiredType == concreteType)
                return true;
            return desiredType.EndsWith("/*") && concreteType.StartsWith(desiredType.Substring(0, desiredType.Length - 1));
        }
    }
}
