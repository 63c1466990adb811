// Stand-in for java.nio.ByteBuffer (Java.Nio.ByteBuffer): a heap byte buffer with relative puts and absolute gets.
using System;
using System.Buffers.Binary;

namespace Java.Nio
{
    public class ByteBuffer : Buffer
    {
        internal readonly byte[] Array;
        private ByteOrder _order = ByteOrder.BigEndian;

        private ByteBuffer(byte[] array) : base(array.Length)
        {
            Array = array;
        }

        public static ByteBuffer Allocate(int capacity)
        {
            return new ByteBuffer(new byte[capacity]);
        }

        public static ByteBuffer Wrap(byte[] array)
        {
            return new ByteBuffer(array);
        }

        public ByteBuffer Order(ByteOrder bo)
        {
            _order = bo;
            return this;
        }

        public ByteBuffer Put(sbyte b)
        {
            Array[Advance(1)] = (byte)b;
            return this;
        }

        public ByteBuffer PutShort(short value)
        {
            var span = Array.AsSpan(Advance(2), 2);
            if (_order == ByteOrder.BigEndian)
                BinaryPrimitives.WriteInt16BigEndian(span, value);
            else
                BinaryPrimitives.WriteInt16LittleEndian(span, value);
            return this;
        }

        public ByteBuffer PutInt(int value)
        {
            var span = Array.AsSpan(Advance(4), 4);
            if (_order == ByteOrder.BigEndian)
                BinaryPrimitives.WriteInt32BigEndian(span, value);
            else
                BinaryPrimitives.WriteInt32LittleEndian(span, value);
            return this;
        }

        public sbyte Get(int index)
        {
            // Java's get(index) throws IndexOutOfBoundsException for an index at or past the
            // limit, but this stub checks only the array bounds.
            return (sbyte)Array[index];
        }
    }
}
