/*
 * A mutable value type that pairs a connection state with the device it refers to.
 */
using Shifter.Models;

namespace Shifter.DependencyInterface
{
    /// <summary>
    /// As a struct, each copy has its own fields, so calling a setter on a returned copy leaves the
    /// original unchanged.
    /// </summary>
    public struct ConnectionInfo
    {
        ConnectionState _ConnectionState;
        DeviceModel _ConnectedDevice;

        public void SetConnectionState(ConnectionState connectionState)
        {
            _ConnectionState = connectionState;
        }

        public ConnectionState GetConnectionState()
        {
            return _ConnectionState;
        }
    

        public void SetConnectedDevice(DeviceModel connectedDevice)
        {
            _ConnectedDevice = connectedDevice;
        }

        public DeviceModel GetConnectedDevice()
        {
            return _ConnectedDevice;
        }
    }
}
