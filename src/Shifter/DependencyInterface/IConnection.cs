/*
 * Holds the selected device and reports connection state, with state changes and progress
 * delivered through delegates the caller registers.
 */
using System;
using Shifter.Models;

namespace Shifter.DependencyInterface
{
     public interface IConnection
    {
        void SetConnectionStateDelegate(Delegate connectionStateDelegate);
        ConnectionState GetConnectionState();
        void SetSelectedDevice(DeviceModel selectedDevice);
        DeviceModel GetSelectedDevice();
        void SetProgressDelegate(Delegate progressDelegate);
    }
}
