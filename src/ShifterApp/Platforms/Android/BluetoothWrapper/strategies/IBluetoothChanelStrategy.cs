/*
 * Contract for a channel strategy that creates, connects and closes sockets, runs a given state,
 * takes in read buffers, and sends raw bytes or TSIP packets.
 */
using ShifterApp.Platforms.Android.BluetoothWrapper.states;
using Shifter.Tsip;

namespace ShifterApp.Platforms.Android.BluetoothWrapper.strategies
{
    public interface IBluetoothChanelStrategy
    {
        void Init();
        bool Execute(BaseBluetoothState bluetoothState);
        void GetInputBufferRead(byte[] buffer, int length);
        void SendRawData(byte[] packet);
        void SendPacket(TSIPPacket packet);
        bool CreateSockets();
        bool ConnectSockets();
        void CloseSockets();
    }
}
