/*
 * Adapts a UARTConnectionManager, built once in the private constructor with the Android
 * application context, to the shared communication and UART manager interfaces. Callers reach one
 * lazily created instance through GetInstance and have packet writes, raw writes, TSIP handler
 * registration, connecting and device listing forwarded to the manager. Connection changes reach
 * callers through a stored delegate: true on connect, and false on disconnect, release or read
 * timeout.
 */
using System;
using Android.OS;
using Android.Util;
using Microsoft.Maui.ApplicationModel;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Tsip;

namespace ShifterApp.Platforms.Android.UART
{
    class UARTInterface : ICommunicationInterface, IUARTManager
    {
        private const string TAG = "UARTInterface";
        private const int CONNECT = 0;
        /// <summary>
        /// Created on the first GetInstance call and returned by every later call.
        /// </summary>
        private static UARTInterface Instance = null;

        private UARTConnectionManager UARTConnectionMgr;
        /// <summary>
        /// Called through DynamicInvoke with a single bool, so the supplied delegate must take
        /// exactly one bool parameter or each notification throws at runtime.
        /// </summary>
        private Delegate _ConnectionStateDelegate = null;

        private UARTInterface() 
        {
            UARTConnectionMgr = new UARTConnectionManager(global::Android.App.Application.Context, new UARTConnectionHandler());
        }

        public static UARTInterface GetInstance()
        {
            if(Instance == null)
            {
                Instance = new UARTInterface();
            }

            return Instance;
        }

        public void SetConnectionFeature(ConnectionFeature connectionFeature)
        {
            UARTConnectionMgr.SetConnectionFeature(connectionFeature);            
        }
        
        public void SendTSIPPacket(TSIPPacket packet)
        {
            UARTConnectionMgr.Write(packet);
        }

        public void SendRawData(byte[] data)
        {
            UARTConnectionMgr.Write(data);
        }
        
        public void AddTsipHandler(int responsePacketId, TSIPCodec.ITSIPHandler handler)
        {
            // Handlers live in the manager's codec, keyed by response packet id.
            UARTConnectionMgr.GetTSIPCodec().AddHandler(responsePacketId, handler);
        }

        public void RemoveTsipHandler(int responsePacketId)
        {
            UARTConnectionMgr.GetTSIPCodec().RemoveHandler(responsePacketId);
        }

        public void ConnectDevice(DeviceModel uartDevice)
        {
            UARTConnectionMgr.ConnectDevice(uartDevice);
        }

        public void ReleaseInterface()
        {
            UARTConnectionMgr.StopConnectionManager();
            // The manager is stopped before listeners are told false; with no delegate set, only
            // the stop happens.
            _ConnectionStateDelegate?.DynamicInvoke(false);
        }

        public void ReadTimeout()
        {
            UARTConnectionMgr.ReadTimeout();
            _ConnectionStateDelegate?.DynamicInvoke(false);
        }

        public void SetConnectionStateDelegate(Delegate connectionStateDelegate)
        {
            _ConnectionStateDelegate = connectionStateDelegate;
        }

        public ConnectionState GetConnectionState()
        {
            return UARTConnectionMgr.GetState();
        }

        public void DeviceConnected()
        {            
            _ConnectionStateDelegate?.DynamicInvoke(true);
        }

        public void DeviceDisConnected()
        {            
            _ConnectionStateDelegate?.DynamicInvoke(false);
        }

        public DeviceGroup GetUARTDevices()
        {
            return UARTConnectionMgr.GetUARTDevices();
        }

        public void SetProgressDelegate(Delegate progressDelegate)
        {
           
        }
    }
}
