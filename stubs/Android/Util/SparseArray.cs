// Stand-in for android.util.SparseArray<E> (Android.Util.SparseArray<E>): values keyed by int, kept in key order.
using System.Collections.Generic;

namespace Android.Util
{
    public class SparseArray<E> : Java.Lang.Object
    {
        private readonly SortedList<int, E> _items = new SortedList<int, E>();

        public E Get(int key)
        {
            return _items.TryGetValue(key, out E value) ? value : default;
        }

        public void Put(int key, E value)
        {
            _items[key] = value;
        }

        public void Remove(int key)
        {
            _items.Remove(key);
        }

        public int Size()
        {
            return _items.Count;
        }

        public E ValueAt(int index)
        {
            return _items.Values[index];
        }
    }
}
