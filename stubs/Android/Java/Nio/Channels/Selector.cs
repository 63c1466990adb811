// Stand-in for java.nio.channels.Selector (Java.Nio.Channels.Selector): waits until a registered channel is ready or it is woken.
using System.Collections.Generic;
using System.Threading;

namespace Java.Nio.Channels
{
    public class Selector : Java.Lang.Object
    {
        private const int PollMillis = 10;

        private readonly List<SelectionKey> _keys = new List<SelectionKey>();
        private readonly HashSet<SelectionKey> _selected = new HashSet<SelectionKey>();
        private readonly object _gate = new object();
        private bool _wakeup;

        internal Selector()
        {
        }

        internal void Add(SelectionKey key)
        {
            lock (_keys)
                _keys.Add(key);
        }

        public ICollection<SelectionKey> SelectedKeys()
        {
            return _selected;
        }

        public Selector Wakeup()
        {
            lock (_gate)
            {
                _wakeup = true;
                Monitor.PulseAll(_gate);
            }
            return this;
        }

        /// <summary>
        /// Blocks until at least one key is selected or Wakeup is called; returns how many keys had their ready set
        /// updated. A key not yet in the selected set gets its ready set replaced, one already there gets it added to.
        /// </summary>
        public int Select()
        {
            while (true)
            {
                SelectionKey[] keys;
                lock (_keys)
                {
                    _keys.RemoveAll(k => !k.IsValid);
                    keys = _keys.ToArray();
                }
                _selected.RemoveWhere(k => !k.IsValid);
                int updated = 0;
                foreach (SelectionKey key in keys)
                {
                    Operations ready = key.Channel().ReadyOps(key.InterestOps);
                    if (ready == 0)
                        continue;
                    if (_selected.Add(key))
                    {
                        key.ReadyOps = ready;
                        updated++;
                    }
                    else if ((key.ReadyOps | ready) != key.ReadyOps)
                    {
                        key.ReadyOps |= ready;
                        updated++;
                    }
                }
                lock (_gate)
                {
                    if (updated > 0 || _wakeup)
                    {
                        _wakeup = false;
                        return updated;
                    }
                    Monitor.Wait(_gate, PollMillis);
                }
            }
        }
    }
}
