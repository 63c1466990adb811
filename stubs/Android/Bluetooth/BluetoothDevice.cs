// Stand-in for android.bluetooth.BluetoothDevice (Android.Bluetooth.BluetoothDevice): a remote device, known by its
// address; its name comes from the phone's bonded or discoverable lists.
using System;
using Java.Util;

namespace Android.Bluetooth
{
    public sealed class BluetoothDevice : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ActionAclConnected = "android.bluetooth.device.action.ACL_CONNECTED";
        public const string ActionAclDisconnected = "android.bluetooth.device.action.ACL_DISCONNECTED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";
        public const string ExtraPreviousBondState = "android.bluetooth.device.extra.PREVIOUS_BOND_STATE";

        internal BluetoothDevice(string address)
        {
            Address = address;
        }

        public string Address { get; }

        public string Name => BluetoothAdapter.NameOf(Address);

        public BluetoothSocket CreateRfcommSocketToServiceRecord(UUID uuid)
        {
            return new BluetoothSocket(this, uuid);
        }

        /// <summary>
        /// This stub compares addresses without regard to case, whereas Android's
        /// BluetoothDevice.equals compares them exactly.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is BluetoothDevice other && string.Equals(other.Address, Address, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Address);
        }

        public override string ToString()
        {
            return Address;
        }
    }
}
