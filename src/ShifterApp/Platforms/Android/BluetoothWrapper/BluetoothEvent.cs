/*
 * Names three connection outcomes and the callback that reports one along with its device.
 */
using Shifter.Models;

namespace ShifterApp.Platforms.Android.BluetoothWrapper
{
	public enum BluetoothEvent
	{
		Connected,
		ConnectionFailed,
		ConnectionLost
	}

	public delegate void BluetoothEventConnectionHandler(object sender, BluetoothEvent bluetoothEvent, DeviceModel deviceModel);
}
