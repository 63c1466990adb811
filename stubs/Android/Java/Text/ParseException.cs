// Stand-in for java.text.ParseException (Java.Text.ParseException).
namespace Java.Text
{
    public class ParseException : Java.Lang.Exception
    {
        public ParseException(string detailMessage, int location) : base(detailMessage)
        {
            ErrorOffset = location;
        }

        public int ErrorOffset { get; }
    }
}
