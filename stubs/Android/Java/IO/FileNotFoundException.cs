// Stand-in for java.io.FileNotFoundException (Java.IO.FileNotFoundException).
namespace Java.IO
{
    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string detailMessage) : base(detailMessage) { }
    }
}
