/*
 * Runs one RFCOMM Bluetooth channel to the device whose MAC address the state context holds: it
 * creates and connects the socket, takes its streams, and in the Reading state reads incoming
 * bytes and locates framed packets in them. A frame is a three-byte BEGIN marker, a four-byte
 * payload length, the payload and a three-byte END marker. The connecting state calls
 * CreateSockets, ConnectSockets and then Init, and CloseSockets releases everything.
 */
using Android.Bluetooth;
using Java.Util;
using ShifterApp.Platforms.Android.BluetoothWrapper.states;
using ShifterApp.Platforms.Utils;

namespace ShifterApp.Platforms.Android.BluetoothWrapper.strategies
{
    public class FlatbuffersChannelStrategy : IBluetoothChanelStrategy
    {
        private const string TAG = "FlatbuffersChannelStrategy";
        private BluetoothStateContext bluetoothStateContext;

        #region START-END FLATBUFFERS

        const int start_found = 1;
        const int end_found = 2;

        private static readonly byte[] BEGIN = new byte[] { 0xE2, 0x90, 0x82 };
        private static readonly byte[] END = new byte[] { 0xE2, 0x90, 0x84 };

        /// <summary>
        /// Entries are (byte index, start_found or end_found) in ascending index order; a start
        /// index is the first payload byte and an end index is the last payload byte.
        /// </summary>
        private List<(int, int)> foundFlatbuffers = new List<(int, int)>();

        #endregion
        private UUID UUID { get; } = UUID.FromString("00001101-0002-45f1-8261-348c316a014a");

        public FlatbuffersChannelStrategy(BluetoothStateContext btStateContext)
        {
            bluetoothStateContext = btStateContext;
        }

        public BluetoothSocket Socket { get; set; }
        public Stream OutputStream { get; set; }
        public Stream InputStream { get; set; }

        /// <summary>
        /// If Socket is null both streams become null, and ReadData then returns null. A Java
        /// IOException reaches the connecting state, which logs it and fails.
        /// </summary>
        public void Init()
        {
            try
            {
                InputStream = Socket?.InputStream;
                OutputStream = Socket?.OutputStream;
            }
            catch (Java.IO.IOException)
            {
                throw;
            }
        }

        /// <summary>
        /// Only the Reading state does any work here, so in the Writing state this always returns
        /// true. A Java exception during the read is logged, and the method returns false to signal
        /// that the link is gone.
        /// </summary>
        public bool Execute(BaseBluetoothState bluetoothState)
        {
            bool stillConnected = true;
            if (bluetoothState.state == State.Reading)
            {
                try
                {
                    var size = 0;
                    var data = bluetoothState.ReadData(InputStream, ref size);
                    if (data != null && size > 0)
                        GetInputBufferRead(data, size);
                }
                catch (Java.IO.IOException e)
                {
                    FileLoggerImp.Instance.LogAndFlush("disconnected " + e.Message);
                    stillConnected = false;
                }
                catch (Java.Lang.Exception e)
                {
                    FileLoggerImp.Instance.LogAndFlush("disconnected " + e.Message);
                    stillConnected = false;
                }
            }
            return stillConnected;
        }

        /// <summary>
        /// Tries the single-frame check first and falls back to a full scan. It then walks backward
        /// from the last end entry two entries at a time while each end is directly preceded by a
        /// start, and stops at the first pair that isn't. With no end entry the index stays -1 and
        /// the walk does nothing.
        /// </summary>
        public void GetInputBufferRead(byte[] buffer, int length)
        {
            foundFlatbuffers.Clear();

            if (!FastValidateCoyoByteStream(buffer, length, ref foundFlatbuffers))
                ValidateCoyoByteStreamInReverseOrder(buffer, length, ref foundFlatbuffers);

            int last_end_index = -1;
            for (int i = foundFlatbuffers.Count - 1; i >= 0; i--)
                if (foundFlatbuffers[i].Item2 == end_found)
                {
                    last_end_index = i;
                    break;
                }

            for (int i = last_end_index; i > 0; i -= 2)
                if (foundFlatbuffers[i].Item2 != end_found || foundFlatbuffers[i - 1].Item2 != start_found)
                    break;
        }

        /// <summary>
        /// Accepts only a buffer that holds exactly one whole frame, with the length read in the
        /// platform's byte order. For example, a length of 5 needs a length argument of 15: the
        /// payload spans indexes 7 to 11, END sits at 12 to 14, and (7, start) then (11, end) are
        /// recorded.
        /// </summary>
        private bool FastValidateCoyoByteStream(byte[] stream, int length, ref List<(int, int)> foundFlatbuffers)
        {
            // check if is a valid packet
            if (stream == null || length < 10)
                return false;

            if (stream[0] != BEGIN[0] || stream[1] != BEGIN[1] || stream[2] != BEGIN[2])
                return false;

            var sizeBuffer = BitConverter.ToInt32(stream, BEGIN.Length);
            var streamStart = BEGIN.Length + 4;
            var streamEnd = streamStart + sizeBuffer; // [streamStart, streamEnd]

            if (length - 10 != sizeBuffer)
                return false;

            if (stream[streamEnd] != END[0] || stream[streamEnd + 1] != END[1] || stream[streamEnd + 2] != END[2])
                return false;

            foundFlatbuffers.Insert(0, (streamEnd - 1, end_found));
            foundFlatbuffers.Insert(0, (streamStart, start_found));

            return true;
        }

        /// <summary>
        /// Tests each position from length minus 3 down to 0 for either marker and inserts each hit
        /// at the front, so the list ends up in ascending order. A BEGIN at k records k+7, past the
        /// marker and the length field, and an END at k records k-1.
        /// </summary>
        private void ValidateCoyoByteStreamInReverseOrder(byte[] stream, int length, ref List<(int, int)> foundFlatbuffers)
        {
            bool isStart = true;            //gotStart
            bool isEnd = true;              //gotEnd

            for (int k = length - 3; k >= 0; k--)
            {
                isStart = true;
                isEnd = true;

                for (int m = 0; m < BEGIN.Length; m++)
                {
                    if (stream[k + m] != BEGIN[m])
                        isStart = false;
                    if (stream[k + m] != END[m])
                        isEnd = false;
                }

                if (isStart)
                    foundFlatbuffers.Insert(0, (k + BEGIN.Length + 4, start_found));

                if (isEnd)
                    foundFlatbuffers.Insert(0, (k - 1, end_found));
            }
        }

        public void SendPacket(Shifter.Tsip.TSIPPacket packet)
        {
        }

        public void SendRawData(byte[] packet)
        {
        }

        /// <summary>
        /// Returns false when the lookup yields no device. Otherwise it creates an RFCOMM socket
        /// for the service UUID but does not connect it.
        /// </summary>
        public bool CreateSockets()
        {
            var device = BluetoothAdapter.DefaultAdapter?.GetRemoteDevice(bluetoothStateContext.DeviceModel?.GetMacAddress());

            if (device == null)
                return false;

            try
            {
                Socket = device.CreateRfcommSocketToServiceRecord(UUID);
                return true;
            }
            catch (Java.IO.IOException e)
            {
                FileLoggerImp.Instance.LogAndFlush("create() failed " + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Needs CreateSockets to have set Socket first. Connect blocks until the link is up or
        /// throws.
        /// </summary>
        public bool ConnectSockets()
        {
            if (Socket == null)
                return false;

            try
            {
                Socket.Connect();
                return true;
            }
            catch (Java.IO.IOException e)
            {
                FileLoggerImp.Instance.LogAndFlush("unable to Connect socket " + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Each close has its own try block, so one failure doesn't skip the rest. Socket is then
        /// nulled even if closing it throws, so ConnectSockets fails until CreateSockets runs
        /// again.
        /// </summary>
        public void CloseSockets()
        {
            if (Socket != null)
            {
                try
                {
                    InputStream?.Close();
                }
                catch (Java.IO.IOException e)
                {
                    FileLoggerImp.Instance.LogAndFlush("there was an Error closing socket " + e.Message);
                }

                try
                {
                    OutputStream?.Close();
                }
                catch (Java.IO.IOException e)
                {
                    FileLoggerImp.Instance.LogAndFlush("there was an Error closing socket " + e.Message);
                }

                try
                {
                    Socket?.Close();
                }
                catch (Java.IO.IOException e)
                {
                    FileLoggerImp.Instance.LogAndFlush("there was an Error closing socket " + e.Message);
                }
                finally
                {
                    Socket = null;
                }
            }
        }
    }
}
