// Stand-in for java.nio.ByteOrder (Java.Nio.ByteOrder).
namespace Java.Nio
{
    public sealed class ByteOrder : Java.Lang.Object
    {
        private readonly string _name;

        private ByteOrder(string name)
        {
            _name = name;
        }

        public static ByteOrder BigEndian { get; } = new ByteOrder("BIG_ENDIAN");

        public static ByteOrder LittleEndian { get; } = new ByteOrder("LITTLE_ENDIAN");

        public override string ToString()
        {
            return _name;
        }
    }
}
