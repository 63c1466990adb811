// Stand-in for java.util.concurrent.atomic.AtomicBoolean (Java.Util.Concurrent.Atomic.AtomicBoolean).
using System.Threading;

namespace Java.Util.Concurrent.Atomic
{
    public class AtomicBoolean : Java.Lang.Object
    {
        private int _value;

        public AtomicBoolean(bool initialValue)
        {
            _value = initialValue ? 1 : 0;
        }

        public bool Get()
        {
            return Volatile.Read(ref _value) != 0;
        }

        public void Set(bool newValue)
        {
            Volatile.Write(ref _value, newValue ? 1 : 0);
        }
    }
}
