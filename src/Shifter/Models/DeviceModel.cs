/*
 * Represents one found device: its name, MAC address, serial number, type, and pairing and
 * connection flags, together with the communication interface used to reach it. The constructor
 * sets every field, throws on a null interface, and replaces an empty name with the translated
 * "unknown" text. The MAC address is the identity: Equals and GetHashCode both compare it ignoring
 * case, so two models with the same MAC count as one entry in hash sets and dictionaries. Each
 * Set/Get method only writes or reads its matching property.
 */
using System;
using Shifter.DependencyInterface;
using ShifterApp.Translation;

namespace Shifter.Models
{
    public class DeviceModel
    {
        /// <summary>
        /// Set once by the constructor and exposed read-only through CommunicationInterface;
        /// derived classes can still reach it directly.
        /// </summary>
        protected ICommunicationInterface _comms;

        public DeviceType DeviceType { set; get; }
        public string DeviceName { get; set; }
        public string MacAddress { get; set; }
        public string SerialNumber { get; set; }
        public bool IsPaired { get; set; }
        public bool IsConnected { get; set; }
        public bool IsBrimetoDevice { get; set; }
        public bool IsReadyToPair { get; set; }
        /// <summary>
        /// Computed only in the constructor, so a later SetSerialNumber call does not update it.
        /// </summary>
        public bool IsSerialNumberAvailable { set; get; }

        public ICommunicationInterface CommunicationInterface { get { return _comms; } }

        public DeviceModel(string deviceName, string macAddress, ICommunicationInterface comms
            , string serialNumber, DeviceType deviceType, bool isPairedDevice = false, bool isBrimetoDevice = false)
        {
            DeviceName = deviceName;
            MacAddress = macAddress;
            SerialNumber = serialNumber;
            DeviceType = deviceType;
            IsPaired = isPairedDevice;
            IsConnected = false;
            IsBrimetoDevice = isBrimetoDevice;
            IsReadyToPair = false;
            IsSerialNumberAvailable = !string.IsNullOrEmpty(serialNumber);

            _comms = comms;
            // The field is already assigned, but throwing here ends construction, so no instance
            // with a null interface is returned.
            if (comms == null)
            {
                throw new NullReferenceException("Communication Interface is Null");
            }

            // Runs last so it checks the final DeviceName; SetDeviceName does not repeat the
            // check, so an empty name can still be set later.
            CheckDeviceName();
        }

        private void CheckDeviceName()
        {
            if (string.IsNullOrEmpty(DeviceName))
            {
                DeviceName = ResourceLoader.Instance["unknown"];
            }
        }

        public void SetDeviceName(string deviceName)
        {
            DeviceName = deviceName;
        }

        public void SetMacAddress(string macAddress)
        {
            MacAddress = macAddress;
        }

        public void SetSerialNumber(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public void SetIsPaired(bool isPaired)
        {
            IsPaired = isPaired;
        }

        public void SetIsConnected(bool isConnected)
        {
            IsConnected = isConnected;
        }

        public void SetIsReadyToPair(bool isReadyToPair)
        {
            IsReadyToPair = isReadyToPair;
        }

        public string GetDeviceName()
        {
            return DeviceName;
        }

        public string GetMacAddress()
        {
            return MacAddress;
        }

        public string GetSerialNumber()
        {
            return SerialNumber;
        }

        public bool GetIsPaired()
        {
            return IsPaired;
        }

        public bool GetIsConnected()
        {
            return IsConnected;
        }

        public bool GetIsReadyToPair()
        {
            return IsReadyToPair;
        }

        /// <summary>
        /// Hashes the MAC address ignoring case, as Equals compares it, so a null MAC throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(MacAddress);
        }

        public override bool Equals(object obj)
        {
            // The comparison ignores case, so "AA:BB:CC" equals "aa:bb:cc"; a null or
            // non-DeviceModel argument returns false.
            if (obj != null && obj is DeviceModel && (obj as DeviceModel).MacAddress.Equals(MacAddress, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }
    }
}
