// Stand-in for android.os.Message (Android.OS.Message): what a Handler is sent, with its data bundle.
using System;

namespace Android.OS
{
    public sealed class Message : Java.Lang.Object
    {
        private Bundle _data;

        public int What { get; set; }

        /// <summary>Created empty on first read, as getData() does.</summary>
        public Bundle Data
        {
            get => _data ??= new Bundle();
            set => _data = value;
        }

        public Handler Target { get; set; }

        /// <summary>Set for a posted action, which runs instead of HandleMessage.</summary>
        internal Action Callback { get; set; }

        /// <summary>Due time on Looper's clock, in milliseconds.</summary>
        internal long When { get; set; }
    }
}
