// MAUI's implicit usings bring in Microsoft.Maui.Devices.DeviceType too; the app means this one.
global using DeviceType = Shifter.Models.DeviceType;

namespace Shifter.Models
{
    /// <summary>
    /// Values come from position. UNKNOWN_DEVICE is last, at 4.
    /// </summary>
    public enum DeviceType
    {
        BLUETOOTH_DEVICE,
        SERIAL_COM_DEVICE,
        UART_DEVICE,
        BEACON_DEVICE,
        UNKNOWN_DEVICE
    }
}
