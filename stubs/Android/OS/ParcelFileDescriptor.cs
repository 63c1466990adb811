// Stand-in for Android.OS.ParcelFileDescriptor and IBinder: an open file handed out by a content provider, and a
// service's binding interface.
using System;
using System.IO;

namespace Android.OS
{
    /// <summary>What a bound service hands its clients.</summary>
    public interface IBinder
    {
    }

    [Flags]
    public enum ParcelFileMode
    {
        Append = 0x2000000,
        Truncate = 0x4000000,
        Create = 0x8000000,
        ReadOnly = 0x10000000,
        WriteOnly = 0x20000000,
        ReadWrite = 0x30000000,
    }

    public class ParcelFileDescriptor : Java.Lang.Object, IParcelable
    {
        private FileStream stream;

        private ParcelFileDescriptor(FileStream stream)
        {
            this.stream = stream;
        }

        /// <summary>Opens the file with the mode's access, creating, truncating or appending as it says.</summary>
        public static ParcelFileDescriptor Open(Java.IO.File file, [Android.Runtime.GeneratedEnum] ParcelFileMode mode)
        {
            var path = file.ToString();
            var access = (mode & ParcelFileMode.ReadWrite) switch
            {
                ParcelFileMode.WriteOnly => FileAccess.Write,
                ParcelFileMode.ReadWrite => FileAccess.ReadWrite,
                _ => FileAccess.Read,
            };
            var fileMode = mode.HasFlag(ParcelFileMode.Truncate) && File.Exists(path) ? FileMode.Truncate
                : mode.HasFlag(ParcelFileMode.Create) ? FileMode.OpenOrCreate : FileMode.Open;
            try
            {
                var fs = new FileStream(path, fileMode, access, FileShare.ReadWrite);
                if (mode.HasFlag(ParcelFileMode.Append))
                    fs.Seek(0, SeekOrigin.End);
                return new ParcelFileDescriptor(fs);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new Java.IO.FileNotFoundException(path + ": " + e.Message);
            }
        }

        /// <summary>The mode for "r", "w", "wt", "wa", "rw" or "rwt".</summary>
        public static ParcelFileMode ParseMode(string mode) => mode switch
        {
            "r" => ParcelFileMode.ReadOnly,
            "w" or "wt" => ParcelFileMode.WriteOnly | ParcelFileMode.Create | ParcelFileMode.Truncate,
            "wa" => ParcelFileMode.WriteOnly | ParcelFileMode.Create | ParcelFileMode.Append,
            "rw" => ParcelFileMode.ReadWrite | ParcelFileMode.Create,
            "rwt" => ParcelFileMode.ReadWrite | ParcelFileMode.Create | ParcelFileMode.Truncate,
            _ => throw new Java.Lang.IllegalArgumentException("Bad mode '" + mode + "'"),
        };

        /// <summary>The file's size in bytes.</summary>
        public virtual long StatSize => stream.Length;

        public virtual void Close()
        {
            stream?.Dispose();
            stream = null;
        }

        public override void Dispose() => Close();
    }
}
