// Stand-in for android.bluetooth.BluetoothAdapter (Android.Bluetooth.BluetoothAdapter): the phone's Bluetooth radio,
// as the phone's settings describe it:
//   "bluetooth": { "enabled": true,
//                  "bonded":       [ { "name": "...", "address": "00:11:22:AA:BB:CC" } ],
//                  "discoverable": [ { "name": "...", "address": "..." } ],
//                  "services":     { "00:11:22:AA:BB:CC": { "<service uuid>": "127.0.0.1:<port>" } } }
// No "bluetooth" section: the phone has no Bluetooth (DefaultAdapter is null). State changes, discovery and links
// are announced by broadcasts sent in order from the adapter's own thread, as Android's Bluetooth service does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ActionRequestDiscoverable = "android.bluetooth.adapter.action.REQUEST_DISCOVERABLE";
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ExtraDiscoverableDuration = "android.bluetooth.adapter.extra.DISCOVERABLE_DURATION";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";
        public const string ExtraPreviousState = "android.bluetooth.adapter.extra.PREVIOUS_STATE";

        // Values of Android.Bluetooth.State carried by ExtraState / ExtraPreviousState.
        private const int StateOff = 10;
        private const int StateTurningOn = 11;
        private const int StateOn = 12;
        private const int StateTurningOff = 13;

        // Values of Android.Bluetooth.Bond carried by BluetoothDevice.ExtraBondState / ExtraPreviousBondState.
        private const int BondNone = 10;
        private const int BondBonding = 11;
        private const int BondBonded = 12;

        /// <summary>Time between two devices found by a discovery, and from the last to its end.</summary>
        private const long FoundIntervalMillis = 300;

        /// <summary>Guards the "bluetooth" settings and the discovery state.</summary>
        internal static readonly object Gate = new object();
        private static readonly BluetoothAdapter Instance = new BluetoothAdapter();
        private static Handler _events;
        private int _discovery;
        private bool _discovering;

        private BluetoothAdapter()
        {
        }

        public static BluetoothAdapter DefaultAdapter
        {
            get
            {
                lock (Gate)
                    return Section != null ? Instance : null;
            }
        }

        public bool IsEnabled
        {
            get
            {
                lock (Gate)
                    return Section?["enabled"] is JsonNode enabled && (bool)enabled;
            }
        }

        public bool IsDiscovering
        {
            get
            {
                lock (Gate)
                    return _discovering;
            }
        }

        public ScanMode ScanMode => IsEnabled ? ScanMode.Connectable : ScanMode.None;

        /// <summary>Empty while the adapter is off.</summary>
        public ICollection<BluetoothDevice> BondedDevices =>
            IsEnabled ? Devices("bonded").Select(d => new BluetoothDevice(d.Address)).ToList() : new List<BluetoothDevice>();

        /// <summary>Announces the start, each device of the "discoverable" list, then the end.</summary>
        public bool StartDiscovery()
        {
            // This stub starts a discovery without checking any permission, unlike Android, which
            // throws a SecurityException when the app lacks the Bluetooth scan permission.
            if (!IsEnabled)
                return false;
            int discovery;
            lock (Gate)
            {
                discovery = ++_discovery;
                _discovering = true;
            }
            var found = Devices("discoverable");
            Broadcast(new Intent(ActionDiscoveryStarted));
            for (int i = 0; i < found.Count; i++)
            {
                var device = new BluetoothDevice(found[i].Address);
                Events.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    if (IsRunning(discovery))
                        Send(DeviceIntent(BluetoothDevice.ActionFound, device));
                }), FoundIntervalMillis * (i + 1));
            }
            Events.PostDelayed(new Java.Lang.Runnable(() =>
            {
                lock (Gate)
                {
                    if (_discovery != discovery || !_discovering)
                        return;
                    _discovering = false;
                }
                Send(new Intent(ActionDiscoveryFinished));
            }), FoundIntervalMillis * (found.Count + 1));
            return true;
        }

        /// <summary>A cancelled discovery ends with the same broadcast as a finished one.</summary>
        public bool CancelDiscovery()
        {
            if (!IsEnabled)
                return false;
            lock (Gate)
            {
                if (!_discovering)
                    return true;
                _discovering = false;
                _discovery++;
            }
            Broadcast(new Intent(ActionDiscoveryFinished));
            return true;
        }

        public bool Enable()
        {
            // The radio always turns on here, while Android 13 and later refuse this call from an
            // ordinary app that targets them and return false.
            if (IsEnabled)
                return true;
            Events.Post(() =>
            {
                Send(StateIntent(StateTurningOn, StateOff));
                SetEnabled(true);
                Send(StateIntent(StateOn, StateTurningOn));
            });
            return true;
        }

        /// <summary>Turning the radio off drops every link.</summary>
        public bool Disable()
        {
            // As with Enable, the radio always turns off here, while Android 13 and later return
            // false for an ordinary app that targets them.
            if (!IsEnabled)
                return true;
            CancelDiscovery();
            Events.Post(() =>
            {
                Send(StateIntent(StateTurningOff, StateOn));
                BluetoothSocket.CloseAll();
                SetEnabled(false);
                Send(StateIntent(StateOff, StateTurningOff));
            });
            return true;
        }

        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !Regex.IsMatch(address, "^([0-9A-F]{2}:){5}[0-9A-F]{2}$"))
                throw new Java.Lang.IllegalArgumentException(address + " is not a valid Bluetooth address");
            return new BluetoothDevice(address);
        }

        private static JsonObject Section => PhoneHost.Settings["bluetooth"] as JsonObject;

        internal static List<(string Name, string Address)> Devices(string list)
        {
            lock (Gate)
            {
                return (Section?[list] as JsonArray)?.OfType<JsonObject>()
                    .Select(d => ((string)d["name"], (string)d["address"])).ToList() ?? new List<(string, string)>();
            }
        }

        internal static string NameOf(string address)
        {
            return Devices("bonded").Concat(Devices("discoverable"))
                .FirstOrDefault(d => string.Equals(d.Address, address, StringComparison.OrdinalIgnoreCase)).Name;
        }

        /// <summary>The "host:port" the settings give for a service of a device, or null.</summary>
        internal static string ServiceTarget(string address, Java.Util.UUID uuid)
        {
            lock (Gate)
            {
                if (Section?["services"] is not JsonObject services)
                    return null;
                foreach (var (device, byUuid) in services)
                {
                    if (!string.Equals(device, address, StringComparison.OrdinalIgnoreCase) || byUuid is not JsonObject targets)
                        continue;
                    foreach (var (service, target) in targets)
                        if (string.Equals(service, uuid.ToString(), StringComparison.OrdinalIgnoreCase))
                            return (string)target;
                }
                return null;
            }
        }

        /// <summary>A secure connection to a device not yet bonded bonds it, as pairing does.</summary>
        internal static void Bond(BluetoothDevice device)
        {
            // The device is bonded at once, without the pairing exchange Android runs, so bonding
            // here never fails or waits. Both bond broadcasts are queued back to back.
            lock (Gate)
            {
                if (Devices("bonded").Any(d => string.Equals(d.Address, device.Address, StringComparison.OrdinalIgnoreCase)))
                    return;
                if (Section["bonded"] is not JsonArray bonded)
                    Section["bonded"] = bonded = new JsonArray();
                bonded.Add(new JsonObject { ["name"] = device.Name, ["address"] = device.Address });
            }
            Broadcast(BondIntent(device, BondBonding, BondNone));
            Broadcast(BondIntent(device, BondBonded, BondBonding));
        }

        /// <summary>Sends a broadcast from the adapter's thread, after those sent before it.</summary>
        internal static void Broadcast(Intent intent)
        {
            Events.Post(() => Send(intent));
        }

        internal static Intent DeviceIntent(string action, BluetoothDevice device)
        {
            var intent = new Intent(action);
            intent.PutExtra(BluetoothDevice.ExtraDevice, device);
            return intent;
        }

        private static Intent BondIntent(BluetoothDevice device, int state, int previous)
        {
            var intent = DeviceIntent(BluetoothDevice.ActionBondStateChanged, device);
            intent.PutExtra(BluetoothDevice.ExtraBondState, state);
            intent.PutExtra(BluetoothDevice.ExtraPreviousBondState, previous);
            return intent;
        }

        private static Intent StateIntent(int state, int previous)
        {
            var intent = new Intent(ActionStateChanged);
            intent.PutExtra(ExtraState, state);
            intent.PutExtra(ExtraPreviousState, previous);
            return intent;
        }

        private static void Send(Intent intent)
        {
            Android.App.Application.Context.SendBroadcast(intent);
        }

        private static void SetEnabled(bool enabled)
        {
            lock (Gate)
                Section["enabled"] = enabled;
        }

        private bool IsRunning(int discovery)
        {
            lock (Gate)
                return _discovery == discovery && _discovering;
        }

        private static Handler Events
        {
            get
            {
                lock (Gate)
                {
                    if (_events == null)
                    {
                        var thread = new HandlerThread("BluetoothAdapter");
                        thread.Start();
                        _events = new Handler(thread.Looper);
                    }
                    return _events;
                }
            }
        }
    }
}
