/*
 * Implements ICommunication by forwarding every call to one transport chosen from the selected
 * device type. UART devices go to UARTInterface, while Bluetooth, serial and any other type go to
 * BluetoothInterface. The choice is made on the first call and cached, so this object keeps the
 * same transport even if the device type later changes.
 */
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Tsip;
using static Shifter.Tsip.TSIPCodec;
using ShifterApp.Platforms.Android.BluetoothWrapper;
using ShifterApp.Platforms.Android.UART;
using ShifterApp.Platforms.Utils;
namespace ShifterApp.Platforms.Connection
{
    class CommonInterface : ICommunication
    {
        /// <summary>
        /// Null until the first call, and never reset afterwards.
        /// </summary>
        private ICommunicationInterface selectedInterface = null;

        /**
         * Selects TSIP operation interface 
         *  
         * Depending on device type, suitable TSIP operation type is selected and handled to the requesting class.
         */
        private ICommunicationInterface GetSelectedInterface()
        {
            if (selectedInterface == null)
            {
                switch (ConnectionImpl.GetSelectedDeviceType())
                {
                    case DeviceType.BLUETOOTH_DEVICE:
                        selectedInterface = BluetoothInterface.GetInstance();
                        break;
                    case DeviceType.UART_DEVICE:
                        selectedInterface = UARTInterface.GetInstance();
                        break;
                    // Serial devices and unknown types fall back to the Bluetooth transport.
                    case DeviceType.SERIAL_COM_DEVICE:
                        selectedInterface = BluetoothInterface.GetInstance();
                        break;
                    default:
                        selectedInterface = BluetoothInterface.GetInstance();
                        break;
                }
            }
            return selectedInterface;
        }

        public void AddTsipHandler(int responsePacketId, ITSIPHandler handler)
        {
            GetSelectedInterface().AddTsipHandler(responsePacketId, handler);
        }

        public void DeviceConnected()
        {
            GetSelectedInterface().DeviceConnected();
        }

        public void DeviceDisConnected()
        {
            GetSelectedInterface().DeviceDisConnected();
        }

        public ConnectionState GetConnectionState()
        {
            return GetSelectedInterface().GetConnectionState();
        }

        /// <summary>
        /// Releasing leaves the cached choice in place, so later calls still reach the same
        /// transport.
        /// </summary>
        public void ReleaseInterface()
        {
            GetSelectedInterface().ReleaseInterface();
        }

        public void RemoveTsipHandler(int responsePacketId)
        {
            GetSelectedInterface().RemoveTsipHandler(responsePacketId);
        }

        public void SendTSIPPacket(TSIPPacket packet)
        {
            GetSelectedInterface().SendTSIPPacket(packet);
        }
        public void SetConnectionFeature(ConnectionFeature feature)
        {
            GetSelectedInterface().SetConnectionFeature(feature);
        }
    }
}
