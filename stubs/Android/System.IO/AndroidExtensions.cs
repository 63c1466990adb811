// Stand-in for Mono.Android's System.IO.AndroidExtensions: whether a stream has bytes to read without blocking.
using System.Net.Sockets;
using Android.Bluetooth;

namespace System.IO
{
    public static class AndroidExtensions
    {
        public static bool IsDataAvailable(this Stream stream)
        {
            return stream switch
            {
                BluetoothSocket.SocketStream java => java.DataAvailable,
                NetworkStream network => network.DataAvailable,
                _ => false,
            };
        }
    }
}
