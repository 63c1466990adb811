// Stand-in for Android.Nfc and Android.Nfc.Tech.Ndef: the phone's NFC reader (settings "nfc": {"enabled": true,
// "beacon": file, relative to the phone's folder}; no "nfc" section, no NFC). The beacon file is the NDEF tag's
// memory: a JSON array of its records, [{"mimeType": "...", "payload": "..."}]. The phone's "nfc" command holds it
// to the phone (PhoneHost.HoldNfcTag).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Nfc
{
    [Flags]
    public enum NfcReaderFlags
    {
        NfcA = 0x1,
        NfcB = 0x2,
        NfcF = 0x4,
        NfcV = 0x8,
        NfcBarcode = 0x10,
        SkipNdefCheck = 0x80,
        NoPlatformSounds = 0x100,
    }

    public sealed class NfcAdapter : Java.Lang.Object
    {
        private static readonly NfcAdapter instance = new NfcAdapter();
        private static Activity readerActivity;
        private static IReaderCallback readerCallback;

        private NfcAdapter()
        {
        }

        public interface IReaderCallback
        {
            void OnTagDiscovered(Tag tag);
        }

        private static JsonObject Section => PhoneHost.Settings["nfc"] as JsonObject;

        /// <summary>The phone's NFC adapter, or null when the phone has none.</summary>
        public static NfcAdapter GetDefaultAdapter(Context context) => Section == null ? null : instance;

        public bool IsEnabled => (bool?)Section?["enabled"] ?? true;

        /// <summary>While the activity is in front, tags held to the phone go to the callback.</summary>
        public void EnableReaderMode(Activity activity, IReaderCallback callback, [GeneratedEnum] NfcReaderFlags flags, Bundle extras)
        {
            lock (instance)
            {
                readerActivity = activity;
                readerCallback = callback;
            }
        }

        public void DisableReaderMode(Activity activity)
        {
            lock (instance)
            {
                if (readerActivity == activity)
                    (readerActivity, readerCallback) = (null, null);
            }
        }

        /// <summary>The beacon is held to the phone: the reader callback of the activity in front gets its tag on an NFC
        /// thread. False when NFC is off or no activity in front reads tags.</summary>
        internal static bool TagHeld()
        {
            var path = Path.GetFullPath((string)Section?["beacon"] ?? throw new InvalidOperationException("The settings name no NFC beacon file"), AppContext.BaseDirectory);
            IReaderCallback callback;
            lock (instance)
                callback = instance.IsEnabled && readerActivity != null && readerActivity == Microsoft.Maui.ApplicationModel.AndroidPlatform.Current ? readerCallback : null;
            if (callback == null)
                return false;
            var reader = new Thread(() => callback.OnTagDiscovered(new Tag(path))) { Name = "NFC" };
            reader.Start();
            reader.Join();
            return true;
        }
    }

    /// <summary>A tag held to the phone.</summary>
    public sealed class Tag : Java.Lang.Object, IParcelable
    {
        internal Tag(string path)
        {
            Path = path;
        }

        /// <summary>The file that holds the tag's memory.</summary>
        internal string Path { get; }

        public string[] GetTechList() => new[] { "android.nfc.tech.NfcA", "android.nfc.tech.Ndef" };
    }

    public sealed class NdefMessage : Java.Lang.Object, IParcelable
    {
        private readonly NdefRecord[] records;

        public NdefMessage(NdefRecord[] records)
        {
            this.records = records;
        }

        public NdefRecord[] GetRecords() => records;
    }

    public sealed class NdefRecord : Java.Lang.Object, IParcelable
    {
        private readonly string mimeType;
        private readonly byte[] payload;

        private NdefRecord(string mimeType, byte[] payload)
        {
            this.mimeType = mimeType;
            this.payload = payload;
        }

        public static NdefRecord CreateMime(string mimeType, byte[] mimeData) => new NdefRecord(mimeType.ToLowerInvariant(), mimeData);

        public byte[] GetPayload() => payload;

        public string ToMimeType() => mimeType;

        /// <summary>The record as the beacon file holds it.</summary>
        internal JsonObject ToJson() => new JsonObject { ["mimeType"] = mimeType, ["payload"] = Encoding.UTF8.GetString(payload) };

        internal static NdefRecord FromJson(JsonNode node)
            => new NdefRecord((string)node["mimeType"], Encoding.UTF8.GetBytes((string)node["payload"] ?? ""));
    }
}

namespace Android.Nfc.Tech
{
    /// <summary>An NDEF tag's connection: reads and writes the tag's message (the beacon file).</summary>
    public sealed class Ndef : Java.Lang.Object
    {
        private readonly Tag tag;

        private Ndef(Tag tag)
        {
            this.tag = tag;
        }

        public static Ndef Get(Tag tag) => tag.GetTechList().Contains("android.nfc.tech.Ndef") ? new Ndef(tag) : null;

        public bool IsConnected { get; private set; }

        public void Connect() => IsConnected = true;

        public void Close() => IsConnected = false;

        /// <summary>Reads the message now on the tag.</summary>
        public NdefMessage NdefMessage
        {
            get
            {
                CheckConnected();
                try
                {
                    return new NdefMessage(JsonNode.Parse(File.ReadAllText(tag.Path)).AsArray().Select(NdefRecord.FromJson).ToArray());
                }
                catch (Exception e) when (e is IOException || e is System.Text.Json.JsonException)
                {
                    throw new Java.IO.IOException(e.Message);
                }
            }
        }

        public void WriteNdefMessage(NdefMessage msg)
        {
            CheckConnected();
            File.WriteAllText(tag.Path, new JsonArray(msg.GetRecords().Select(r => (JsonNode)r.ToJson()).ToArray()).ToJsonString());
        }

        private void CheckConnected()
        {
            if (!IsConnected)
                throw new Java.Lang.IllegalStateException("Call connect() first!");
        }
    }
}
