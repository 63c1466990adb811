// Stand-in for java.nio.channels.SelectableChannel (Java.Nio.Channels.SelectableChannel): blocking mode and selector registration.
using System.Collections.Generic;

namespace Java.Nio.Channels
{
    public abstract class SelectableChannel : Java.Lang.Object
    {
        private readonly List<SelectionKey> _keys = new List<SelectionKey>();

        private protected volatile bool Blocking = true;
        private protected volatile bool Closed;

        public virtual SelectableChannel ConfigureBlocking(bool block)
        {
            Blocking = block;
            return this;
        }

        public abstract Operations ValidOps();

        public SelectionKey KeyFor(Selector sel)
        {
            lock (_keys)
            {
                return _keys.Find(k => k.Selector == sel && k.IsValid);
            }
        }

        /// <summary>Registers with the selector, or changes the interest set of the key already registered there.</summary>
        public SelectionKey Register(Selector sel, Operations ops)
        {
            if (Closed)
                throw new ClosedChannelException();
            lock (_keys)
            {
                SelectionKey key = _keys.Find(k => k.Selector == sel && k.IsValid);
                if (key == null)
                {
                    _keys.RemoveAll(k => !k.IsValid);
                    key = new SelectionKey(this, sel);
                    _keys.Add(key);
                    sel.Add(key);
                }
                key.InterestOps = ops;
                return key;
            }
        }

        /// <summary>Closing a channel cancels its keys.</summary>
        private protected void CancelKeys()
        {
            lock (_keys)
            {
                foreach (SelectionKey key in _keys)
                    key.Cancel();
            }
        }

        /// <summary>Which of the interest operations the channel is ready for now, without blocking.</summary>
        internal abstract Operations ReadyOps(Operations interest);
    }
}
