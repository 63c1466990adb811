// Stand-in for java.util.UUID (Java.Util.UUID): a 128-bit identifier kept in its canonical lower-case text form.
using System;

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid _value;

        private UUID(Guid value)
        {
            _value = value;
        }

        public static UUID FromString(string name)
        {
            // A null name throws IllegalArgumentException here, where Java's fromString throws
            // NullPointerException.
            if (name == null || !Guid.TryParseExact(name, "D", out var value))
                throw new Java.Lang.IllegalArgumentException("Invalid UUID string: " + name);
            return new UUID(value);
        }

        public override bool Equals(object obj)
        {
            return obj is UUID other && other._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return _value.ToString("D");
        }
    }
}
