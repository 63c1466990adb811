// Stand-in for Android.OS.Bundle and IParcelable: a map of named values handed between components.
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>Marks a value that may travel in an Intent or Bundle.</summary>
    public interface IParcelable
    {
    }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public void PutString(string key, string value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public string GetString(string key, string defaultValue) => GetString(key) ?? defaultValue;
        public string GetCharSequence(string key) => values.TryGetValue(key, out var v) && (v is string || v is Java.Lang.ICharSequence) ? v.ToString() : null;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public IParcelable GetParcelable(string key) => values.TryGetValue(key, out var v) ? v as IParcelable : null;

        internal void Put(string key, object value) => values[key] = value;

        /// <summary>
        /// Entries print as [key, value] pairs, unlike Android's Bundle[{key=value}] form.
        /// </summary>
        public override string ToString() => "Bundle[" + string.Join(", ", values) + "]";
    }
}
