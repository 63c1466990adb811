// Stand-in for java.util.Arrays (Java.Util.Arrays): the fill of a byte array.
namespace Java.Util
{
    public class Arrays : Java.Lang.Object
    {
        public static void Fill(byte[] a, sbyte val)
        {
            System.Array.Fill(a, (byte)val);
        }
    }
}
