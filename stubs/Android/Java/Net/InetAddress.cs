// Stand-in for java.net.InetAddress (Java.Net.InetAddress): the phone's own host, which is this machine's loopback.
using System.Net;

namespace Java.Net
{
    public class InetAddress : Java.Lang.Object
    {
        internal IPAddress Address { get; }

        internal InetAddress(IPAddress address)
        {
            Address = address;
        }

        public static InetAddress LocalHost => new InetAddress(IPAddress.Loopback);

        public override string ToString()
        {
            return "localhost/" + Address;
        }
    }
}
