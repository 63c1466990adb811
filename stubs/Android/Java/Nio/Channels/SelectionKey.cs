// Stand-in for java.nio.channels.SelectionKey (Java.Nio.Channels.SelectionKey): one channel's registration with a Selector.
using System;

namespace Java.Nio.Channels
{
    public class SelectionKey : Java.Lang.Object
    {
        [Obsolete("This constant will be removed in the future version. Use Java.Nio.Channels.Operations enum directly instead of this field.")]
        public const int OpRead = 1;

        private readonly SelectableChannel _channel;
        private volatile bool _valid = true;
        private volatile Operations _interestOps;

        internal SelectionKey(SelectableChannel channel, Selector selector)
        {
            _channel = channel;
            Selector = selector;
        }

        internal Selector Selector { get; }

        internal Operations InterestOps
        {
            get => _interestOps;
            set => _interestOps = value;
        }

        /// <summary>Set by the selector when it puts the key in its selected set.</summary>
        internal Operations ReadyOps { get; set; }

        public bool IsValid => _valid;

        public bool IsConnectable => (ReadyOps & Operations.Connect) != 0;

        public bool IsReadable => (ReadyOps & Operations.Read) != 0;

        public bool IsWritable => (ReadyOps & Operations.Write) != 0;

        public SelectableChannel Channel()
        {
            return _channel;
        }

        /// <summary>The selector drops a cancelled key on its next selection.</summary>
        public void Cancel()
        {
            _valid = false;
        }
    }
}
