/*
 * Process-wide entry point for subscribing client modules to a daemon port by serial number and
 * port index. Open creates the single instance lazily, and Close stops and discards it; both
 * synchronize on the type. Subscriptions are delegated to MasterModuleManagerImpl, which returns
 * ModuleAPort handles. Each handle takes a unique id, subscribes itself to a DaemonPort, and
 * forwards sends and receive toggles to it until Unsubscribe detaches it.
 */
using System;
using Java.Nio;
using Java.Net;
using Android.Util;
using Java.Text;
using Java.Lang;
using Java.Nio.Channels;
using Java.Nio.Channels.Spi;
using Java.Util;
using Java.IO;

using System.Runtime.CompilerServices;
using static ShifterApp.Platforms.Android.UART.DaemonPort;

namespace ShifterApp.Platforms.Android.UART
{
    /**
 * Master module manager singleton encapsulates local socket connections to daemon.
 * Client modules pass in serial number of an attached M700 and which port index
 * to connect to.
 */
    public class MasterModuleManager
    {
        private static MasterModuleManager Instance;


        public const int PRIMARY_PORT = 0;
        public const int SECONDARY_PORT = 1;
        public const int MODULEA_NMEA_0183_PORT = 2;
        public const int NUM_PORTS = 3;

        /// <summary>
        /// These match the port letters in DaemonPort's tag: 0 is 'c' and 1 is 'd'.
        /// </summary>
        public const int PORT_C = 0;
        public const int PORT_D = 1;

        MasterModuleManagerImpl _MasterModuleMgrImpl;

        /// <summary>
        /// A static Synchronized method locks on the type, so concurrent Open and Close calls are
        /// serialized.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static MasterModuleManager Open()
        {
            if (Instance == null)
            {
                Instance = new MasterModuleManager();
            }
            return Instance;
        }      

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Close()
        {
            if (Instance == null)
            {
                return;
            }
            Instance.Stop();
            Instance = null;
        }
      
        /// <summary>
        /// This overload leaves receive enabled.
        /// </summary>
        public ModuleAPort Subscribe(string sn, int portNum, IOnNewData callbacks)
        {
            return _MasterModuleMgrImpl.Subscribe(sn, portNum, callbacks, false);
        }

        public ModuleAPort Subscribe(string sn, int portNum, IOnNewData callbacks, bool disableRx)
        {
            return _MasterModuleMgrImpl.Subscribe(sn, portNum, callbacks, disableRx);
        }

        /// <summary>
        /// Spy subscriptions get a port that refuses to send data.
        /// </summary>
        public ModuleAPort SubscribeSpy(string sn, int portNum, IOnNewData callback)
        {
            return _MasterModuleMgrImpl.SubscribeSpy(sn, portNum, callback);
        }       

        private MasterModuleManager()
        {
            _MasterModuleMgrImpl = new MasterModuleManagerImpl();
        }

        private void Stop()
        {
            _MasterModuleMgrImpl.Stop();
        }
       

        /**
         * This class encapsulates a c or d port of a given M700 master
         * module.
         */
        public class ModuleAPort
        {
            // next id asigned during the creation of a port object
            static int _NextId = 0;
            /// <summary>
            /// A unique id that keys this handle's entry in the DaemonPort's subscriber table.
            /// </summary>
            private int _Id;
            /// <summary>
            /// Null after Unsubscribe, or when the subscribe in the constructor failed. Every
            /// method checks IsValid first.
            /// </summary>
            private DaemonPort _DaemonPort;

            /// <summary>
            /// An invalid handle yields the sentinels "" and -1 instead of throwing.
            /// </summary>
            public string GetSerialNumber()
            {
                if (!IsValid())
                {
                    return "";
                }
                return _DaemonPort.GetSerialNumber();
            }

            public int GetPortNum()
            {
                if (!IsValid())
                {
                    return -1;
                }
                return _DaemonPort.GetPortNum();
            }

            /// <summary>
            /// Returns -1 on an invalid handle; otherwise it returns DaemonPort's result, where 0
            /// means the data was queued rather than sent.
            /// </summary>
            public int Send(byte[] data)
            {
                if (!IsValid()) { return -1; }
                return _DaemonPort.Send(data);
            }

            public void DisableRx()
            {
                if (!IsValid())
                {
                    return;
                }
                _DaemonPort.DisableRx(_Id, true);
            }

            public void EnableRx()
            {
                if (!IsValid())
                {
                    return;
                }
                _DaemonPort.DisableRx(_Id, false);
            }

            public bool IsRxDisabled()
            {
                if (!IsValid())
                {
                    return false;
                }
                return _DaemonPort.IsRxDisabled(_Id);
            }

            /// <summary>
            /// Clearing the port makes the handle invalid, so a second call does nothing.
            /// </summary>
            public void Unsubscribe()
            {
                if (!IsValid()) { return; }
                _DaemonPort.Unsubscribe(_Id);
                _DaemonPort = null;
            }

            public bool IsValid()
            {
                return (_DaemonPort != null);
            }

            public ModuleAPort(DaemonPort daemonPort, IOnNewData newDataCallback,
                        bool disableRx)
            {
                // The lock is on the type, as the counter is, so two constructors never read the
                // same _NextId.
                lock (typeof(ModuleAPort))
                {
                    _Id = _NextId++;
                }
                // A non-zero result leaves the handle invalid, and callers detect this through
                // IsValid.
                if (daemonPort.Subscribe(_Id, newDataCallback, disableRx) == 0)
                {
                    _DaemonPort = daemonPort;
                }
            }
        }

        /// <summary>
        /// Callers implement this to receive byte chunks. It is invoked on the socket thread for
        /// each read while receive is enabled.
        /// </summary>
        public interface IOnNewData
        {
            public void OnNewData(byte[] data);            
        }
    }
}
