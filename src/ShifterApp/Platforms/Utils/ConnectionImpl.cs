/*
 * Tracks which device the app talks to and picks the matching transport singleton, Bluetooth or
 * UART, for connection-state queries. The selected device is static, so every instance and the
 * static type query see the same selection. The chosen interface belongs to each instance.
 * Connection-state listeners are registered on both transports at once.
 */
using Shifter.DependencyInterface;
using Shifter.Models;
using ShifterApp.Platforms.Android;
using ShifterApp.Platforms.Android.BluetoothWrapper;
using ShifterApp.Platforms.Android.UART;

namespace ShifterApp.Platforms.Utils
{

    public class ConnectionImpl : IConnection
    {
        private const string TAG = "ConnectionImpl";

        private static DeviceModel? selectedDevice;
        ICommunicationInterface? ConnInterface;

        /// <summary>
        /// Selecting a UART device also opens it right away, while a Bluetooth selection only
        /// switches the interface. Passing null releases the current interface but leaves
        /// ConnInterface pointing at it. Any device type other than these two keeps the previous
        /// interface.
        /// </summary>
        public void SetSelectedDevice(DeviceModel? selectedDevice)
        {
            ConnectionImpl.selectedDevice = selectedDevice;


            if (selectedDevice == null)
            {
                ConnInterface?.ReleaseInterface();
                return;
            }

            switch (selectedDevice.DeviceType)
            {
                case DeviceType.BLUETOOTH_DEVICE:

                    ConnInterface = BluetoothInterface.GetInstance();

                    break;

                case DeviceType.UART_DEVICE:

                    ConnInterface = UARTInterface.GetInstance(); 
                    UARTInterface.GetInstance().ConnectDevice(selectedDevice);

                    break;
            }
        }

        public static DeviceType GetSelectedDeviceType()
        {
            if(selectedDevice == null)
                return DeviceType.UNKNOWN_DEVICE;
            
            return selectedDevice.DeviceType;
        }

        /// <summary>
        /// The same delegate goes to both transports, so it receives state changes from either one
        /// whatever device is selected.
        /// </summary>
        public void SetConnectionStateDelegate(System.Delegate connectionStateDelegate)
        {
            UARTInterface.GetInstance().SetConnectionStateDelegate(connectionStateDelegate);


            BluetoothInterface.GetInstance().SetConnectionStateDelegate(connectionStateDelegate);
        }

        public DeviceModel? GetSelectedDevice()
        {
            return selectedDevice;
        }

        public ConnectionState GetConnectionState()
        {
            // Before any device has been selected, the state is reported as CONNECTION_STATE_NONE.
            if(ConnInterface == null)
                return ConnectionState.CONNECTION_STATE_NONE;

            return ConnInterface.GetConnectionState();
        }

        public void SetProgressDelegate(System.Delegate progressDelegate)
        {
        }
    }
}
