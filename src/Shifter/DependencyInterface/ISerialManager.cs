/*
 * Returns the available serial devices as one DeviceGroup.
 */
using Shifter.Models;

namespace Shifter.DependencyInterface
{
    public interface ISerialManager
    {
        DeviceGroup GetSerialDevices();

    }
}
