/*
 * Base for the Bluetooth connection states: each holds the shared state context and its own State
 * value, and subclasses supply Init, Execute and Next, where Next moves the context to another
 * state. Strategies call ReadData and WriteData on the current state to move bytes through their
 * streams.
 */
using ShifterApp.Platforms.Utils;

namespace ShifterApp.Platforms.Android.BluetoothWrapper.states
{
    public abstract class BaseBluetoothState : IBluetoothState
    {
        private const int READ_BLOCKS_SIZE = 2048;

        protected BluetoothStateContext stateContext;
        internal State state;
        public abstract bool Init();

        public abstract bool Execute();
        public abstract bool Next();

        public byte[] inputBuffer = new byte[READ_BLOCKS_SIZE];

        protected BaseBluetoothState(BluetoothStateContext bluetoothStatecontext, State state)
        {
            stateContext = bluetoothStatecontext;
            this.state = state;
        }

        /// <summary>
        /// Clears the shared 2048-byte inputBuffer, reads into it and returns that same array, so a
        /// caller must use the bytes before the next read. On a null stream or no available data it
        /// returns null and leaves size unchanged.
        /// </summary>
        public byte[] ReadData(System.IO.Stream inputStream, ref int size)
        {
            if (inputStream == null)
                return null;

            if (inputStream.IsDataAvailable())
            {
                Array.Clear(inputBuffer, 0, inputBuffer.Length);
                size = inputStream.Read(inputBuffer, 0, inputBuffer.Length);
                return inputBuffer;
            }
            return null;
        }

        public bool WriteData(System.IO.Stream outputStream, byte[] data)
        {
            if (outputStream == null)
                return false;

            try
            {
                outputStream.Write(data, 0, data.Length);
                return true;
            }
            catch (System.IO.IOException e)
            {
                FileLoggerImp.Instance.LogAndFlush("unable to write data " + e.Message);
                return false;
            }
        }
    }
}
