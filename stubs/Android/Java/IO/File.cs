// Stand-in for java.io.File (Java.IO.File): a path on the phone's file system.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string _path;

        public File(string pathname)
        {
            _path = pathname;
        }

        public string Name => System.IO.Path.GetFileName(_path);

        public bool Exists()
        {
            return System.IO.File.Exists(_path) || System.IO.Directory.Exists(_path);
        }

        /// <summary>Creates the file empty if nothing is there yet; false when it already exists.</summary>
        public bool CreateNewFile()
        {
            if (Exists())
                return false;
            try
            {
                using (new System.IO.FileStream(_path, System.IO.FileMode.CreateNew)) { }
                return true;
            }
            catch (System.IO.IOException e)
            {
                throw new IOException(e.Message, e);
            }
            catch (System.UnauthorizedAccessException e)
            {
                throw new IOException(e.Message, e);
            }
        }

        public override string ToString()
        {
            return _path;
        }
    }
}
