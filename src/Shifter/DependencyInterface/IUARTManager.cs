/*
 * Returns the available UART devices as one DeviceGroup.
 */
using Shifter.Models;

namespace Shifter.DependencyInterface
{
    public interface IUARTManager
    {
        DeviceGroup GetUARTDevices();

    }
}
