/*
 * Opens Android document pickers to read a file or to choose where a configuration file is saved,
 * and turns the activity result into an awaited PickedItemDetails. OpenFilePicker stores a
 * TaskCompletionSource, builds the save name if needed, maps the FileType to a request code and
 * launches the picker. The result comes back to PickedItem with the same request code; it checks
 * the extension that code expects, validates the name of a saved configuration file and completes
 * the stored task. Only one pending task is held, so a new pick replaces a waiting one. GetStream
 * then opens the returned content URI for reading or writing.
 */
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Runtime;
using Android.Provider;
using AndroidX.Core.Content;
using Java.IO;
using Android.OS;
using Shifter.DependencyInterface;
using Shifter.Models;
using ShifterApp.Platforms.Android.Helpers;
using ShifterApp.Platforms.Utils;
using String = System.String;
using System.Globalization;
using ShifterApp.Translation;
using Shifter.Util;
using System.Text.RegularExpressions;
#nullable enable
using Uri = Android.Net.Uri;

namespace ShifterApp.Platforms.Android.FilePicker
{
    class FilePickerHelper : IFileExplorer
    {

        /// <summary>
        /// Shared instance, created on first GetInstance call.
        /// </summary>
        static FilePickerHelper? Instance;
        public const String IMAGE_FILE_EXT = "img";
        public const int OPEN_FILE_PICKER_WRITE_CFG = 200;
        public const String FILE_EXTENSION = "FILE_EXTENSION";
        public const String AP_CONFIG_FILE_EXT = "cfg";
        public const String VDB_FILE_EXT = "vdb";
        public const String LICENSE_FILE_EXT = "license";
        public const String RAUCBTAR_FILE_EXT = "raucbtar";
        /// <summary>
        /// Suggested name shown in the create-document picker. It is set by SetConfigFileName or by
        /// a non-empty fileName passed to OpenFileBrowser.
        /// </summary>
        String? FileNameToCreate;
        Uri? SelectedFilePath;
        /// <summary>
        /// The single pending pick. PickedItem completes it and, in most paths, clears it.
        /// </summary>
        TaskCompletionSource<PickedItemDetails> PickedFileTaskCompletion;

        private FilePickerHelper() { }

        public static FilePickerHelper GetInstance()
        {
            Instance ??= new FilePickerHelper();
            return Instance;
        }

        /// <summary>
        /// The name is the model, then the date, then the time, ending in ".cfg". The "dd/MMM/yy"
        /// date has its slashes removed, so day, three-letter month and two-digit year run
        /// together, and the time is zero-padded. For example, "Truck" at 9:05 gives "Truck -
        /// &lt;day&gt;&lt;Mon&gt;&lt;yy&gt; - 09_05.cfg".
        /// </summary>
        public void SetConfigFileName(String vehicleModel)
        {
            DateTime localDate = DateTime.Now;
            // InvariantCulture keeps the month abbreviation in English whatever the device
            // language is.
            String dateString = localDate.ToString("dd/MMM/yy", CultureInfo.InvariantCulture);
            vehicleModel = vehicleModel + " - " + dateString.Replace("/", "");
            vehicleModel = vehicleModel + " - " + String.Format("{0:D2}", localDate.Hour) + "_" + String.Format("{0:D2}", localDate.Minute);
            vehicleModel = vehicleModel + "." + AP_CONFIG_FILE_EXT;
            FileNameToCreate = vehicleModel;
        }

        public String GetSelectedFileName()
        {
            return FileNameToCreate;
        }

        public Uri GetSelectedFilePath()
        {
            return SelectedFilePath;
        }

        /// <summary>
        /// The picker each file type opens: a firmware image is picked among all files, a QR photo
        /// among images, and a configuration file is saved under a name built from fileName.
        /// </summary>
        static readonly Dictionary<FileType, PermissionsHelper.PermissionRequests> FilePickerRequests = new()
        {
            { FileType.FILE_TYPE_IMAGE, PermissionsHelper.PermissionRequests.ALLOW_FPGA_UPDATE },
            { FileType.FILE_TYPE_AP_CONFIG, PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_WRITE_CONFIG },
            { FileType.FILE_TYPE_LICENSE, PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_LICENSE },
            { FileType.FILE_TYPE_VDB, PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_VDB },
            { FileType.FILE_TYPE_RAUCBTAR, PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_RAUCBTAR_FILE },
            { FileType.FILE_TYPE_QR_IMAGE, PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_IMAGE },
        };

        /// <summary>
        /// Completes once the picker's result comes back through PickedItem; null when nothing was
        /// picked.
        /// </summary>
        public Task<PickedItemDetails> OpenFilePicker(FileType fileType, FileAccessMode mode, String fileName)
        {
            // A new source replaces any earlier pending one. That earlier one is not completed
            // here.
            var taskSource = new TaskCompletionSource<PickedItemDetails>();
            SetFilePickerTask(taskSource);
            if (mode == FileAccessMode.SAVE)
            {
                SetConfigFileName(fileName);
            }
            // The dictionary indexer throws KeyNotFoundException for a FileType missing from the
            // table, before any picker opens.
            OpenFileBrowser((int)FilePickerRequests[fileType], Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);
            return taskSource.Task;
        }

        /// <summary>
        /// "r" reads the file; "w" replaces its content.
        /// </summary>
        public Stream GetStream(String uri, String mode = "r")
        {
            var contentResolver = Microsoft.Maui.ApplicationModel.Platform.AppContext.ContentResolver;
            return mode == "w" ? contentResolver.OpenOutputStream(Uri.Parse(uri), "wt") : contentResolver.OpenInputStream(Uri.Parse(uri));
        }

        public void SetFilePickerTask(TaskCompletionSource<PickedItemDetails> taskSource)
        {
            PickedFileTaskCompletion = taskSource;
        }

        public TaskCompletionSource<PickedItemDetails> GetPickedItemTask() => PickedFileTaskCompletion;

        public void OpenFileBrowser(int requestCode, global::Android.App.Activity activity, String fileName = null)
        {
            // The image branch leaves SelectedFilePath and FileNameToCreate unchanged.
            if (requestCode == (int)PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_IMAGE)
            {
                try
                {
                    Intent intent = new Intent();
                    intent.SetAction(Intent.ActionOpenDocument);
                    intent.AddCategory(Intent.CategoryOpenable);
                    intent.SetType("image/*");   //sets MIME to Image
                    activity.StartActivityForResult(intent, requestCode);
                }
                catch (System.Exception e)
                {
                    FileLoggerImp.Instance.LogAndFlush("Error picking image " + e.Message);
                    // If the picker cannot start, the pending task is completed with null.
                    PickedItem(requestCode, null);
                }
            }
            else
            {
                // Else condition for AP Config and VDB
                if (!String.IsNullOrEmpty(fileName))
                {
                    // A non-empty fileName replaces the name built by SetConfigFileName.
                    // OpenFilePicker passes none, so the built name is used there.
                    FileNameToCreate = fileName;
                }
                SelectedFilePath = null;
                Intent intent = new Intent();

                // Check the request code
                switch (requestCode)
                {
                    case (int)PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_WRITE_CONFIG: // Write AP configuration
                        // Create-document lets the user choose where to save and edit the
                        // suggested name. The name actually chosen is checked in isValidFileName
                        // once the picker returns.
                        intent.SetAction(Intent.ActionCreateDocument);
                        intent.AddCategory(Intent.CategoryOpenable);
                        intent.SetType("text/*");
                        intent.PutExtra(Intent.ExtraTitle, FileNameToCreate);
                        break;

                    case (int)PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_LICENSE:
                    case (int)PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_VDB:
                    case (int)PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_RAUCBTAR_FILE:
                        intent.SetAction(Intent.ActionOpenDocument);
                        intent.AddCategory(Intent.CategoryOpenable);
                        intent.SetType("text/*");
                        break;

                    case (int)PermissionsHelper.PermissionRequests.ALLOW_FPGA_UPDATE: // For Selecting FPGA or Firmware files
                        intent.SetAction(Intent.ActionOpenDocument);
                        intent.AddCategory(Intent.CategoryOpenable);
                        intent.SetType("*/*");
                        break;
                }
                intent.SetType("*/*");
                try
                {
                    activity.StartActivityForResult(intent, requestCode);
                }
                catch (Exception e)
                {
                    // Reached when no app can handle the intent. The user sees a toast, and the
                    // pending task is completed with null.
                    FileLoggerImp.Instance.LogAndFlush("Open file browser not working!");
                    FileLoggerImp.Instance.LogAndFlush(e);
                    AlertUtil.Instance.ShowToast(ResourceLoader.Instance["operation_not_supported"]);
                    PickedItem(requestCode, null);
                }
            }
        }

        /// <summary>
        /// A non-null path completes the task but leaves the field set. Because TrySetResult is
        /// used, any later completion of the same source is ignored.
        /// </summary>
        public void PickedItem(int requestCode, string? path)
        {
            if (path != null)
            {
                PickedFileTaskCompletion?.TrySetResult(new PickedItemDetails(path));
            }
            else
            {
                PickedFileTaskCompletion?.TrySetResult(null);
                PickedFileTaskCompletion = null;
                return;
            }
        }

        /// <summary>
        /// This method will called after user selects the file
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="data"></param>
        public void PickedItem(int requestCode, Intent? data, global::Android.App.Activity activity)
        {
            // A null intent or a missing URI means nothing was picked. Both fall through to the
            // null result at the end.
            if (data != null && data.Data != null)
            {
                FileLoggerImp.Instance.LogAndFlush("Picked item URI => " + data.Data?.ToString());

                // Request codes with no mapping take the default arm
                // and end in the invalid-name toast and a null result.
                String desiredExtn = GetDesiredExtension(requestCode);
                if (AP_CONFIG_FILE_EXT.Equals(desiredExtn))
                {
                    Uri fileUri = data.Data;
                    if (!isValidFileName(fileUri, activity))
                    {
                        // A saved configuration file with a rejected name has already been created
                        // by the picker, so it is deleted before the toast is shown and the null
                        // result is returned.
                        bool isDeleted = DocumentsContract.DeleteDocument(Microsoft.Maui.ApplicationModel.Platform.AppContext.ContentResolver, fileUri);
                        FileLoggerImp.Instance.LogAndFlush("Is the file deleted : " + isDeleted);
                        AlertUtil.Instance.ShowToast(ResourceLoader.Instance["invalid_file_name"]);
                    }
                    else
                    {
                        // A configuration save returns only the URI string, with no size or
                        // display name.
                        PickedFileTaskCompletion?.TrySetResult(new PickedItemDetails((string)fileUri));
                        PickedFileTaskCompletion = null;
                        return;
                    }
                }
                else if (LICENSE_FILE_EXT.Equals(desiredExtn) ||
                       VDB_FILE_EXT.Equals(desiredExtn) ||
                       requestCode == (int)PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_IMAGE ||
                       IMAGE_FILE_EXT.Equals(desiredExtn) ||
                       RAUCBTAR_FILE_EXT.Equals(desiredExtn))
                {
                    // Read picks go through GetPickedFileInfo to get the name and size. The result
                    // is null when the provider gives no cursor.
                    PickedFileTaskCompletion?.TrySetResult(GetPickedFileInfo((string)data.Data));
                    PickedFileTaskCompletion = null;
                    return;
                }
                else
                {
                    AlertUtil.Instance.ShowToast(ResourceLoader.Instance["invalid_file_name"]);
                }
            }
            // Reached on cancel, on a rejected configuration file name, or on an unknown
            // extension.
            PickedFileTaskCompletion?.TrySetResult(null);
            PickedFileTaskCompletion = null;
        }

        /// <summary>
        /// Size is read in bytes and reported in megabytes. The display name comes from the
        /// provider and may differ from the stored file name. A provider that gives no cursor gives
        /// null, as when nothing was picked.
        /// </summary>
        public PickedItemDetails GetPickedFileInfo(String fileUri)
        {
            // A null projection returns all columns, including display name and size.
            ICursor? cursor = Microsoft.Maui.ApplicationModel.Platform.AppContext.ContentResolver.Query(Uri.Parse(fileUri), null, null, null, null);
            if (cursor == null)
                return null;
            int nameIndex = cursor.GetColumnIndex(IOpenableColumns.DisplayName);
            int sizeIndex = cursor.GetColumnIndex(IOpenableColumns.Size);
            // Only the first row is read.
            cursor.MoveToFirst();
            String fileName = cursor.GetString(nameIndex);
            // The size column holds bytes; FileUtil converts them to megabytes.
            double fileSize = FileUtil.Instance.ConvertBytesToMegabytes(cursor.GetLong(sizeIndex));
            cursor.Close();
            return new PickedItemDetails(fileUri, fileSize, fileName);
        }

        /// <summary>
        /// A valid name ends in ".cfg", is longer than ".cfg" alone, and uses only ASCII letters,
        /// digits, dots, hyphens, underscores and spaces. "Truck - 09_05.cfg" passes.
        /// "Truck(1).cfg" fails because of the parentheses, and "a.CFG" fails because EndsWith is
        /// case-sensitive here. A missing cursor or an empty row also fails.
        /// </summary>
        private bool isValidFileName(Uri data, global::Android.App.Activity activity)
        {
            String requiredExt = "." + AP_CONFIG_FILE_EXT;
            Regex validNamePattern = new Regex(@"^[a-zA-Z0-9\.\-_ ]+$");
            var cursor = activity.ContentResolver.Query(data, null, null, null, null);
            if (cursor != null && cursor.MoveToFirst())
            {
                String fileName = cursor.GetString(cursor.GetColumnIndex(IOpenableColumns.DisplayName));
                cursor.Close();
                if (!String.IsNullOrEmpty(fileName) &&
                    fileName.EndsWith(requiredExt) &&
                    !fileName.Equals(requiredExt) &&
                    validNamePattern.IsMatch(fileName))
                {
                    return true;
                }
            }
            else
                cursor?.Close();
            return false;
        }

        /// <summary>
        /// Both the image-read code and the firmware code map to "img", so both take the read
        /// branch in PickedItem.
        /// </summary>
        private String GetDesiredExtension(int requestCode) => (PermissionsHelper.PermissionRequests)requestCode switch
        {
            PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_WRITE_CONFIG => AP_CONFIG_FILE_EXT,
            PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_VDB => VDB_FILE_EXT,
            PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_IMAGE => IMAGE_FILE_EXT,
            PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_LICENSE => LICENSE_FILE_EXT,
            PermissionsHelper.PermissionRequests.REQUEST_PERMISSION_TO_READ_RAUCBTAR_FILE => RAUCBTAR_FILE_EXT,
            PermissionsHelper.PermissionRequests.ALLOW_FPGA_UPDATE => IMAGE_FILE_EXT,
            _ => ""
        };

        private long GetFileSize(Uri uri, global::Android.App.Activity activity)
        {
            using ParcelFileDescriptor? parcelFileDescriptor = activity.ContentResolver.OpenFileDescriptor(uri, "r");
            // StatSize is the size in bytes reported by the file descriptor.
            return parcelFileDescriptor.StatSize;
        }

        /// <summary>
        /// Returns the provider's display name. When there is no row, it falls back to the last
        /// segment of the URI path.
        /// </summary>
        private String GetPath(Uri uri, global::Android.App.Activity activity)
        {
            ICursor? cursor = activity.ContentResolver.Query(uri, null, null, null, null);
            if (cursor != null && cursor.MoveToFirst())
            {
                // Note it's called "Display Name".  This is provider-specific, and might not necessarily be the file name.
                string displayName = cursor.GetString(cursor.GetColumnIndex(IOpenableColumns.DisplayName));
                cursor.Close();
                return displayName;
            }
            return new Java.IO.File(uri.Path).Name;
        }
    }
}
