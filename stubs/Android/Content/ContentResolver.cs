// Stand-in for android.content.ContentResolver (Android.Content.ContentResolver): queries the peripherals provider,
// whose tables are the "uart" section of the phone's settings, and documents, which are files of this machine.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Android.Database;
using Android.OS;
using Android.Provider;
using Android.Runtime;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        public ContentResolver(Context context)
        {
        }

        /// <summary>
        /// content://&lt;uart.authority&gt;/&lt;table&gt; gives the rows of uart[table] (settings
        /// "uart": { "authority": "...", "device": [ { "serialNumber": "...", "type": "..." } ] }), one column per key.
        /// Any other URI that names an existing file (file:///path, content://any/path) gives one row with its
        /// display name and size. Anything else gives null, as for an unknown provider.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            string text = uri.ToString();
            if (PhoneHost.Settings["uart"] is JsonObject uart && uart["authority"] is JsonNode authority)
            {
                string prefix = "content://" + (string)authority + "/";
                if (text.StartsWith(prefix) && uart[text.Substring(prefix.Length)] is JsonArray table)
                    return TableCursor(table.OfType<JsonObject>().ToList(), projection);
            }
            string path = FilePath(uri);
            if (path == null)
                return null;
            string[] columns = projection ?? new[] { IOpenableColumns.DisplayName, IOpenableColumns.Size };
            var info = new System.IO.FileInfo(path);
            var cursor = new MatrixCursor(columns);
            cursor.AddRow(columns.Select(c => c == IOpenableColumns.DisplayName ? info.Name
                : c == IOpenableColumns.Size ? (object)info.Length : null).ToArray());
            return cursor;
        }

        public ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode)
        {
            string path = FilePath(uri) ?? throw new Java.IO.FileNotFoundException("No file for " + uri);
            return ParcelFileDescriptor.Open(new Java.IO.File(path), ParcelFileDescriptor.ParseMode(mode));
        }

        public System.IO.Stream OpenInputStream(Android.Net.Uri uri)
        {
            return System.IO.File.OpenRead(FilePath(uri) ?? throw new Java.IO.FileNotFoundException("No file for " + uri));
        }

        /// <summary>Mode "wt" truncates the file first, as Android does.</summary>
        public System.IO.Stream OpenOutputStream(Android.Net.Uri uri, string mode)
        {
            string path = FilePath(uri) ?? throw new Java.IO.FileNotFoundException("No file for " + uri);
            return new System.IO.FileStream(path, mode.Contains("t") ? System.IO.FileMode.Truncate : System.IO.FileMode.Open, System.IO.FileAccess.Write);
        }

        /// <summary>The existing file a document URI names, or null.</summary>
        internal static string FilePath(Android.Net.Uri uri)
        {
            if (!System.Uri.TryCreate(uri.ToString(), System.UriKind.Absolute, out var parsed))
                return null;
            string path = System.Uri.UnescapeDataString(parsed.AbsolutePath);
            return System.IO.File.Exists(path) ? path : null;
        }

        private static ICursor TableCursor(List<JsonObject> rows, string[] projection)
        {
            string[] columns = projection ?? rows.SelectMany(r => r.Select(p => p.Key)).Distinct().ToArray();
            var cursor = new MatrixCursor(columns);
            foreach (JsonObject row in rows)
                cursor.AddRow(columns.Select(c => CellValue(row[c])).ToArray());
            return cursor;
        }

        private static object CellValue(JsonNode node)
        {
            switch (node?.GetValueKind())
            {
                case null:
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.String:
                    return (string)node;
                case JsonValueKind.True:
                    return 1L;
                case JsonValueKind.False:
                    return 0L;
                case JsonValueKind.Number:
                    string number = node.ToJsonString();
                    return long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l) ? l
                        : double.Parse(number, CultureInfo.InvariantCulture);
                default:
                    return node.ToJsonString();
            }
        }
    }
}
