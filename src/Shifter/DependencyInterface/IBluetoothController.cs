/*
 * Wraps Bluetooth control: state changes and search results come back through two registered
 * delegates, while paired and discovered devices are read as DeviceGroup values.
 */
using System;
using Shifter.Models;

namespace Shifter.DependencyInterface
{
    public interface  IBluetoothController
    {
        void SetBluetoothStateDelegate(Delegate bluetoothStateDelegate);
        void SetBluetoothSearchDelegate(Delegate bluetoothSearchDelegate);
        bool IsBluetoothOn();
        void TurnOnBluetooth();
        void RequestDiscoverable(int timeoutInSeconds);
        DeviceGroup GetPairedDevices();
        DeviceGroup GetDevicesFound();
        /// <summary>
        /// The refresh methods return nothing; the lists are read only through GetPairedDevices and
        /// GetDevicesFound.
        /// </summary>
        void RefreshPairedDevices();
        void RefreshDevicesFound();
        void CancelDiscovery();
        void ConnectToDevice(DeviceModel deviceInfo);
        ConnectionInfo GetConnectionState();
        void DisconnectDevice();
        void TurnOffBluetooth();
    }
}
