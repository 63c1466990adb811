/*
 * Callbacks for the radio turning on or off, discovery starting, each device found, discovery
 * finishing, a device disconnecting, and whether a firmware update is allowed.
 */
using Android.Content;
using Shifter.Models;

namespace ShifterApp.Platforms.Android.BluetoothWrapper
{
	internal interface IBluetoothStateListener
	{
		void BluetoothEnabled();

		void BluetoothDisabled();

		void BluetoothDiscoveryStarted(Context context);

		void BluetoothDeviceFound(DeviceModel device);

		void BluetoothDiscoveryFinished();

		void BluetoothDeviceDisconnected();

		void SetFirmwareUpdateStatus(bool isAllowed, string selectedDevice);
	}
}
