// Stand-in for java.nio.Buffer (Java.Nio.Buffer): capacity, limit and position over a buffer's elements.
namespace Java.Nio
{
    public abstract class Buffer : Java.Lang.Object
    {
        private readonly int _capacity;
        private int _limit;
        private int _position;

        private protected Buffer(int capacity)
        {
            _capacity = capacity;
            _limit = capacity;
        }

        public int Capacity()
        {
            return _capacity;
        }

        public Buffer Position(int newPosition)
        {
            if (newPosition < 0 || newPosition > _limit)
                throw new Java.Lang.IllegalArgumentException("newPosition > limit: (" + newPosition + " > " + _limit + ")");
            _position = newPosition;
            return this;
        }

        public Buffer Limit(int newLimit)
        {
            if (newLimit < 0 || newLimit > _capacity)
                throw new Java.Lang.IllegalArgumentException("newLimit > capacity: (" + newLimit + " > " + _capacity + ")");
            _limit = newLimit;
            if (_position > newLimit)
                _position = newLimit;
            return this;
        }

        public Buffer Clear()
        {
            _position = 0;
            _limit = _capacity;
            return this;
        }

        public int Remaining()
        {
            return _limit - _position;
        }

        internal int CurrentPosition => _position;

        internal int CurrentLimit => _limit;

        /// <summary>Moves the position on by count elements and returns where they start.</summary>
        internal int Advance(int count)
        {
            int start = _position;
            // Unlike Java's relative puts, which throw BufferOverflowException when too few
            // elements remain, Advance checks nothing, so the position can pass the limit.
            _position += count;
            return start;
        }
    }
}
