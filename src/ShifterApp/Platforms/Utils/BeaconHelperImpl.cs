/*
 * Pages drive this helper through a set order of calls. They first pick an operation and, for
 * Configure, fill in values through the Set* calls; setting the info delegate then turns on reader
 * mode. Each tag that is tapped goes through OnTagDiscovered, which reads it, may rewrite it,
 * closes it and reports back. The operation, the pending configuration and the last values read
 * are fields shared across taps, so what one tap leaves behind shapes the next.
 */
using System.Text;
using Android.Content;
using Android.Nfc;
using Android.Nfc.Tech;
using Newtonsoft.Json;
using Shifter.DependencyInterface;
using Shifter.Util;

namespace ShifterApp.Platforms.Utils
{
    /// <summary>
    /// Android side of IBeaconHelper. While a page listens for beacon info, NFC reader mode is on. A
    /// beacon held to the phone is an NDEF tag whose record holds its values as a JSON object of
    /// strings (MIME application/json). The pending operation is applied to the values read and
    /// written back in the same form: "Beacon On"/"Beacon Off" sets powermode, "Configure" the
    /// values set through the Set* calls. The beacon's values then go to the info delegate.
    /// </summary>
    public class BeaconHelperImpl : Java.Lang.Object, IBeaconHelper, NfcAdapter.IReaderCallback
    {
        private const string MIME_TYPE = "application/json";
        private NfcAdapter nfcAdapter;
        private Ndef connectedBeacon;
        private Delegate beaconInfoDelegate;
        private Delegate progressDelegate;
        private Delegate powerStateDelegate;
        private Delegate nfcStateDelegate;
        /// <summary>
        /// This starts as the read-status operation, under which a tap only reads. It is never
        /// reset after a write, so a Beacon On or Beacon Off operation is applied again at every
        /// tap until SetOperation changes it.
        /// </summary>
        private string operation = Constants.PowerMode_ReadStatus;
        /// <summary>
        /// This field is replaced on each successful tap, not merged. GetBeaconInfo returns this
        /// same dictionary, which is also the one given to the delegate. It is empty until the
        /// first tap succeeds.
        /// </summary>
        private IDictionary<string, string> beaconInfo = new Dictionary<string, string>();
        /// <summary>
        /// Holds the values waiting for the next Configure tap. Setting a key twice keeps only the
        /// later value.
        /// </summary>
        private readonly IDictionary<string, string> configuration = new Dictionary<string, string>();

        public bool InitializeNFCManager()
        {
            // GetDefaultAdapter gives null on a device without NFC. The other members then report
            // NFC as unsupported or off, and the reader-mode calls are skipped through ?.
            nfcAdapter = NfcAdapter.GetDefaultAdapter(Platform.AppContext);
            return nfcAdapter != null;
        }

        public bool IsNFCSupported()
        {
            return nfcAdapter != null;
        }

        public bool IsNFCOn()
        {
            // The hardware can be present but switched off by the user, which gives false here.
            return nfcAdapter != null && nfcAdapter.IsEnabled;
        }

        public bool IsNFCEnabled()
        {
            return IsNFCOn();
        }

        public void CheckNFCState()
        {
            // DynamicInvoke passes the bool as the only argument, so the delegate must take
            // exactly one bool parameter or the call throws. It runs on the caller's thread.
            nfcStateDelegate?.DynamicInvoke(IsNFCOn());
        }

        public void ShowNFCEnableAlert()
        {
            // Opens the system NFC settings screen, where the user can turn NFC on. Nothing here
            // notices the change; CheckNFCState can be called afterwards to report the new state.
            Platform.CurrentActivity.StartActivity(new Intent(global::Android.Provider.Settings.ActionNfcSettings));
        }

        public void DisconnectDevice()
        {
            // Closing and clearing the field means every tap starts from a fresh connection.
            // OnTagDiscovered calls this in its finally block.
            connectedBeacon?.Close();
            connectedBeacon = null;
        }

        public void SetPowerStateDelegate(Delegate powerStateDelegate)
        {
            this.powerStateDelegate = powerStateDelegate;
        }

        /// <summary>
        /// Reader mode belongs to the activity in front, so it follows the page's delegate.
        /// </summary>
        public void SetBeaconInfoDelegate(Delegate beaconInfoDelegate)
        {
            this.beaconInfoDelegate = beaconInfoDelegate;
            // The four flags cover the NfcA, NfcB, NfcF and NfcV technologies. The NDEF-skip flag
            // is not set, so the system still checks each tag for NDEF. Disabling is done on
            // whatever activity is current at that moment.
            if (beaconInfoDelegate != null)
                nfcAdapter?.EnableReaderMode(Platform.CurrentActivity, this, NfcReaderFlags.NfcA | NfcReaderFlags.NfcB | NfcReaderFlags.NfcF | NfcReaderFlags.NfcV, null);
            else
                nfcAdapter?.DisableReaderMode(Platform.CurrentActivity);
        }

        public void SetProgressDelegate(Delegate beaconProgressDelegate)
        {
            progressDelegate = beaconProgressDelegate;
        }

        public void SetNFCStateDelegate(Delegate nfcStateDelegate)
        {
            this.nfcStateDelegate = nfcStateDelegate;
        }

        public IDictionary<string, string> GetBeaconInfo()
        {
            return beaconInfo;
        }

        public void SetOperation(string operation)
        {
            this.operation = operation;
        }

        public string GetOperation()
        {
            return operation;
        }

        public void SetAccStatisticsParams(IDictionary<string, string> accParams)
        {
            // Merges the given values into the configuration: keys already present are
            // overwritten, and all other keys are kept.
            foreach (var param in accParams)
                configuration[param.Key] = param.Value;
        }

        public void SetTransmitPower(string transmitPower)
        {
            configuration[Constants.TxPower] = transmitPower;
        }

        public void SetAdvInterval(string advInterval)
        {
            configuration[Constants.AdvInterval] = advInterval;
        }

        public void SetAccRMSInterval(string rmsInterval)
        {
            configuration[Constants.ACC_Statistics_RMS_Interval] = rmsInterval;
        }

        public void SetAccMinMaxInterval(string minmaxInterval)
        {
            configuration[Constants.ACC_Statistics_Min_Max_Interval] = minmaxInterval;
        }

        public void SetAccMeterODR(string meterOdr)
        {
            configuration[Constants.ACC_ODR] = meterOdr;
        }

        public void SetAccMeterFS(string meterFs)
        {
            configuration[Constants.ACC_FS] = meterFs;
        }

        /// <summary>
        /// Runs on NFC's own thread; the info delegate is called on the main thread.
        /// </summary>
        public void OnTagDiscovered(Tag tag)
        {
            try
            {
                // Ndef.Get gives null for a tag without NDEF. Connect then throws, and the tag
                // ends in the catch with no callback.
                connectedBeacon = Ndef.Get(tag);
                connectedBeacon.Connect();
                // Only the first record is read. An empty or unreadable message throws here and
                // ends in the catch.
                NdefRecord record = connectedBeacon.NdefMessage.GetRecords()[0];
                // The payload must be a flat JSON object. For example, {"a":"1"} gives a
                // dictionary with a mapped to "1". A nested object fails to deserialize and ends
                // in the catch.
                IDictionary<string, string> info = JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.UTF8.GetString(record.GetPayload()));
                // If the operation is Beacon On, Powermode is set to PowerMode_On and the whole
                // dictionary is written back. Under any operation other than the three handled
                // here, such as the initial read status, nothing is written.
                if (operation == Constants.PowerMode_BeaconOn || operation == Constants.PowerMode_BeaconOff)
                {
                    info[Constants.Powermode] = operation == Constants.PowerMode_BeaconOn ? Constants.PowerMode_On : Constants.PowerMode_Off;
                    Write(info);
                }
                else if (operation == Constants.PowerMode_Config)
                {
                    foreach (var value in configuration)
                        info[value.Key] = value.Value;
                    Write(info);
                    // The configuration is cleared only after Write returns. If the write throws,
                    // the values are kept and tried again on the next tap.
                    configuration.Clear();
                }
                // These are the values as written back to the tag; they are not read from the tag
                // a second time.
                beaconInfo = info;
                // Posting the call puts the delegate on the main thread. It is reached only when
                // the read, and any write, succeeded.
                MainThread.BeginInvokeOnMainThread(() => beaconInfoDelegate?.DynamicInvoke(info));
            }
            catch (Exception e)
            {
                // Every failure, whether a non-NDEF tag, bad JSON or a failed write, is logged and
                // swallowed, and the info delegate is not called.
                FileLoggerImp.Instance.LogAndFlush(e);
            }
            finally
            {
                DisconnectDevice();
            }
        }

        private void Write(IDictionary<string, string> values)
        {
            // The whole dictionary is serialized, including the keys that were read from the tag,
            // and written as one MIME record that replaces the tag's message.
            byte[] payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(values));
            connectedBeacon.WriteNdefMessage(new NdefMessage(new[] { NdefRecord.CreateMime(MIME_TYPE, payload) }));
        }
    }
}
