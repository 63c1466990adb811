/*
 * Contract for one state of a Bluetooth channel, with stream reading and writing plus setup, a run
 * step and a move to the next state.
 */
using System.IO;
using ShifterApp.Platforms.Android.BluetoothWrapper;
using ShifterApp.Platforms.Android.BluetoothWrapper.strategies;

namespace ShifterApp.Platforms.Android.BluetoothWrapper.states
{
    public interface IBluetoothState
    {
        /// <summary>
        /// Size is passed by reference, so an implementation can change the caller's count.
        /// </summary>
        byte[] ReadData(Stream inputStream, ref int size);
        bool WriteData(Stream outputStream, byte[] data);
        bool Init();
        bool Execute();
        bool Next();
    }
}
