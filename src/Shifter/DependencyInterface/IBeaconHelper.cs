/*
 * Wraps NFC access and beacon configuration: callers register delegates for power state, beacon
 * info, progress and NFC state, query NFC support and enablement, read beacon info as a string
 * map, and push settings.
 */
using System;
using System.Collections.Generic;
using Shifter.Models;

namespace Shifter.DependencyInterface
{
    public interface IBeaconHelper
    {
        bool InitializeNFCManager();

        bool IsNFCEnabled();
        void CheckNFCState();
        void DisconnectDevice();
        void SetPowerStateDelegate(Delegate powerStateDelegate);
        void SetBeaconInfoDelegate(Delegate beaconInfoDelegate);
        void SetProgressDelegate(Delegate beaconProgressDelegate);

        bool IsNFCSupported();
        bool IsNFCOn();
        void ShowNFCEnableAlert();
        void SetNFCStateDelegate(Delegate nfcStateDelegate);
        IDictionary<string, string> GetBeaconInfo();
        void SetOperation(string operation);
        string GetOperation();
        /// <summary>
        /// These settings, including the accelerometer statistics map, cross the interface as
        /// strings, so the interface itself imposes no type or range on them.
        /// </summary>
        void SetAccStatisticsParams(IDictionary<string, string> accParams);
        void SetTransmitPower(string transmitPower);
        void SetAdvInterval(string advInterval);
        void SetAccRMSInterval(string rmsInterval);
        void SetAccMinMaxInterval(string minmaxInterval);
        void SetAccMeterODR(string meterOdr);
        void SetAccMeterFS(string meterFs);
    }
}
