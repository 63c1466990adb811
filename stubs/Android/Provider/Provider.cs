// Stand-in for the Android.Provider members the app uses: Settings' screen actions, DocumentsContract.DeleteDocument
// and the IOpenableColumns column names.
using Android.Content;

namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionNfcSettings = "android.settings.NFC_SETTINGS";
    }

    public static class DocumentsContract
    {
        /// <summary>Deletes the document (a file of this machine, as the ContentResolver stand-in maps it); true when
        /// it was deleted.</summary>
        public static bool DeleteDocument(ContentResolver content, Android.Net.Uri documentUri)
        {
            var path = ContentResolver.FilePath(documentUri) ?? throw new Java.IO.FileNotFoundException("No document " + documentUri);
            System.IO.File.Delete(path);
            return true;
        }
    }

    public interface IOpenableColumns
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }
}
