using System;
using Shifter.Models;

namespace Shifter.DependencyInterface
{
    /// <summary>
    /// Bluetooth hook that adds IsBluetoothSupported and a firmware-update state delegate to the
    /// IBluetoothController members.
    /// </summary>
    public interface IBluetoothManager
    {
        bool IsBluetoothSupported();
        void SetBluetoothStateDelegate(Delegate bluetoothStateDelegate);
        void SetBluetoothSearchDelegate(Delegate bluetoothStateDelegate);
        bool IsBluetoothOn();
        void TurnOnBluetooth();
        void RequestDiscoverable(int timeoutInSeconds);
        DeviceGroup GetPairedDevices();
        DeviceGroup GetDevicesFound();
        void RefreshPairedDevices();
        void RefreshDevicesFound();
        void CancelDiscovery();
        void ConnectToDevice(DeviceModel deviceInfo);
        ConnectionInfo GetConnectionState();
        void DisconnectDevice();
        void TurnOffBluetooth();
        /// <summary>
        /// Takes an untyped Delegate, so a mismatched callback signature is caught only at runtime.
        /// </summary>
        void SetUpdateFirmwareStateDelegate(Delegate updateFirmwareStateDelegate);
    }
}
