/*
 * Defines the shared contract for an Android device connection: abstract methods to open a
 * connection, take over an opened socket, send TSIP packets or raw bytes, and report failure, loss
 * or a read timeout. Fixed message codes and string keys are exposed as constants, and the
 * protected fields hold state, feature, codec and handler for subclasses.
 */
using Android.OS;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Tsip;

namespace ShifterApp.Platforms.Android.Connection
{
    public abstract class ConnectionManager
    {
        public const int TIMEOUT_VALUE = 7000; //7s timeout

        /// <summary>
        /// Message codes run 1 to 8, and each must stay unique for a receiver to tell the kinds
        /// apart.
        /// </summary>
        public const int MESSAGE_STATE_CHANGE = 1;
        public const int MESSAGE_READ = 2;
        public const int MESSAGE_WRITE = 3;
        public const int MESSAGE_DEVICE_CONNECTED = 4;
        public const int MESSAGE_DEVICE_DISCONNECTED = 5;
        public const int MESSAGE_UNABLE_TO_CONNECT = 6;
        public const int MESSAGE_READ_TIMEOUT = 7;
        public const int MESSAGE_SHOW_TOAST = 8;

        /// <summary>
        /// String keys, unlike the integer codes above.
        /// </summary>
        public const string DEVICE_NAME = "device_name";
        public const string TOAST = "toast";

        public const string TRANSFERRED_SIZE = "transferred";

        protected ConnectionState CurrentConnectionState { get; set; }

        protected ConnectionFeature SelectedFeature;
        protected TSIPCodec _TsipCodec;
        protected Handler ConnectionHandler;

        public abstract TSIPCodec GetTSIPCodec();

        public abstract void SetState(ConnectionState state);

        public abstract void SetConnectionFeature(ConnectionFeature connectionFeature);

        public abstract ConnectionFeature GetConnectionFeature();

        public abstract Handler GetHandler();

        public abstract ConnectionState GetState();

        public abstract void Connect(DeviceModel device);

        /// <summary>
        /// The socket is typed as object, so each subclass decides what concrete type it accepts.
        /// </summary>
        public abstract void Connected(object socket, DeviceModel device);

        public abstract void StopConnectionManager();

        public abstract void Write(TSIPPacket packet);

        /// <summary>
        /// Overload for bytes that are not wrapped in a TSIPPacket.
        /// </summary>
        public abstract void Write(byte[] data);

        public abstract void ConnectionFailed();

        public abstract void ConnectionLost();

        public abstract void ReadTimeout();
    }
}
