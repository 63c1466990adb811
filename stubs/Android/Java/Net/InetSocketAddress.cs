// Stand-in for java.net.SocketAddress / InetSocketAddress (Java.Net): an address and port.
using System.Net;
using System.Text.Json.Nodes;
using Android.Runtime;

namespace Java.Net
{
    public abstract class SocketAddress : Java.Lang.Object
    {
    }

    public class InetSocketAddress : SocketAddress
    {
        private readonly InetAddress _addr;
        private readonly int _port;

        public InetSocketAddress(InetAddress addr, int port)
        {
            _addr = addr;
            _port = port;
        }

        /// <summary>
        /// Where a connection to this address goes. A port on the phone's loopback may be moved to another port of
        /// this machine by the phone's settings, as `adb reverse` does: "ports": { "18120": 40123 }.
        /// </summary>
        internal IPEndPoint ToEndPoint()
        {
            int port = _port;
            if (IPAddress.IsLoopback(_addr.Address) && PhoneHost.Settings["ports"] is JsonObject ports
                && ports[_port.ToString()] is JsonNode moved)
            {
                port = (int)moved;
            }
            return new IPEndPoint(_addr.Address, port);
        }

        public override string ToString()
        {
            return _addr + ":" + _port;
        }
    }
}
