// Stand-in for Xamarin's Java.Nio.Channels.Operations, the enum of java.nio.channels.SelectionKey's OP_* bits.
using System;

namespace Java.Nio.Channels
{
    [Flags]
    public enum Operations
    {
        Read = 1,
        Write = 4,
        Connect = 8,
        Accept = 16,
    }
}
