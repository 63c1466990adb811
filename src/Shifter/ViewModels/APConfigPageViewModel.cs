/*
 * Reads and writes named device parameters, downloads a configuration file and uploads a VDB or
 * configuration file, all through the APPacketParser and VDBUploadPacketParser singletons. Device
 * replies arrive later, through DecodeTSIPResponse, which is registered on the parser as a
 * delegate. PageAppearing registers the response and progress delegates. GetTap, SetTap and
 * DownloadConfig register the response decoder again before they send. State is shared between the
 * commands and the decoder: NameEntryText selects which reply fills ValueEntryText,
 * IsSnackbarShown limits each request to one snackbar, and _VehicleModel is learned from a "vms"
 * reply and then handed to the save picker.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Parser;
using Shifter.Tsip;
using Shifter.Util;
using ShifterApp;
using ShifterApp.Helpers;
using ShifterApp.Translation;
using System;

using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Shifter.ViewModels
{
    class APConfigPageViewModel : TBBasePageViewModel
    {
        /// <summary>
        /// Parameter name typed by the user. DecodeTSIPResponse also uses it to pick which reply
        /// updates ValueEntryText, so clearing it turns that branch off.
        /// </summary>
        private string _NameEntryText;
        public ICommand GetTapCommand { get; }
        public ICommand SetTapCommand { get; }
        public ICommand DownloadConfigCommand { get; }
        public ICommand UploadVDBCommand { get; }
        private string _ValueEntryText;
       
        public string NameEntryText
        { 
            get
            {
                return _NameEntryText;
            } 
            set 
            {
                _NameEntryText = value;
                OnPropertyChanged("NameEntryText");
            }
        }
        public string ValueEntryText
        {
            get
            {
                return _ValueEntryText;
            }
            set
            {
                _ValueEntryText = value;
                OnPropertyChanged("ValueEntryText");
            }
        }

        private string _HardwareModel;
        private string _DeviceSerialNumber;
        private string _FWVersion;
        private string _VehicleModel;

        public string HardwareModel
        {
            get
            {
                return _HardwareModel;
            }
            set
            {
                _HardwareModel = value;
                OnPropertyChanged("HardwareModel");
            }
        }
        public string DeviceSerialNumber
        {
            get
            {
                return _DeviceSerialNumber;
            }
            set
            {
                _DeviceSerialNumber = value;
                OnPropertyChanged("DeviceSerialNumber");
            }
        }
        public string FWVersion
        {
            get
            {
                return _FWVersion;
            }
            set
            {
                _FWVersion = value;
                OnPropertyChanged("FWVersion");
            }
        }
        private TabsFontIconSymbols _Calibrate;
        public TabsFontIconSymbols Calibrate
        {
            get
            {
                return _Calibrate;
            }
            set
            {
                _Calibrate = value;
                OnPropertyChanged("Calibrate");
            }
        }
        /// <summary>
        /// GetTap and SetTap reset this to false before each request, so only the first matching
        /// non-error reply shows a snackbar. Later replies still update ValueEntryText.
        /// </summary>
        private bool IsSnackbarShown = false;
        /// <summary>
        /// Each delegate is created once and kept in a field, so the same instance can be
        /// registered again on every page appearance and before every request.
        /// </summary>
        private TSIPResponseDelegate tsipResponseDelegate;
        private UpdateProgressDelegate updateProgressDelegate;
        /// <summary>
        /// Both entries start empty rather than null, so the name-matching branch in
        /// DecodeTSIPResponse is skipped until the user types a name.
        /// </summary>
        public APConfigPageViewModel()
        {
            NameEntryText = "";
            ValueEntryText = "";
            tsipResponseDelegate = new TSIPResponseDelegate(DecodeTSIPResponse);
            updateProgressDelegate = new UpdateProgressDelegate(UpdateProgress);
            GetTapCommand = new Command(GetTap);
            SetTapCommand = new Command(SetTap);
            DownloadConfigCommand = new Command(DownloadConfig);
            UploadVDBCommand = new Command(UploadVdbOrConfig);
        }

        public void SetData(string hardwareModel, string deviceSerialNumber, string fWVersion)
        {
            HardwareModel = hardwareModel;
            DeviceSerialNumber = deviceSerialNumber;
            FWVersion = fWVersion;
        }
        /// <summary>
        /// Hooks this page into both parser singletons: replies go to DecodeTSIPResponse, and
        /// upload or download progress goes to UpdateProgress and the shared progressDelegate.
        /// </summary>
        public void PageAppearing()
        {
            APPacketParser.Instance.SetTSIPResponseDecoderDelegate(tsipResponseDelegate);
            APPacketParser.Instance.SetUpdateProgressDelegate(updateProgressDelegate);
            VDBUploadPacketParser.Instance.SetUpdateProgressDelegate(updateProgressDelegate);
            VDBUploadPacketParser.Instance.SetProgressDelegate(progressDelegate);
            Shifter.Parser.APPacketParser.Instance.SetProgressDelegate(progressDelegate);
           
        }

        /// <summary>
        /// Clears only the response decoder. The progress delegates set in PageAppearing stay
        /// registered.
        /// </summary>
        public void PageDisappearing()
        {
            APPacketParser.Instance.SetTSIPResponseDecoderDelegate(null);
        }
        /// <summary>
        /// Registers the decoder before sending, so the read still reaches this page after
        /// PageDisappearing has cleared it or another page has replaced it. The value arrives later
        /// through DecodeTSIPResponse.
        /// </summary>
        public void GetTap()
        {
            IsSnackbarShown = false;
            APPacketParser.Instance.SetTSIPResponseDecoderDelegate(tsipResponseDelegate);
            APPacketParser.Instance.APGetTap(NameEntryText);
        }

        /// <summary>
        /// The name gets a trailing colon and the value a leading space: name "abc" and value "5"
        /// are sent as "abc:" and " 5". The device's reply is matched by name and overwrites
        /// ValueEntryText with the value the device returns.
        /// </summary>
        public void SetTap()
        {
            IsSnackbarShown = false;
            APPacketParser.Instance.SetTSIPResponseDecoderDelegate(tsipResponseDelegate);
            APPacketParser.Instance.APSetTap(NameEntryText + ":", " " + ValueEntryText);
        }
        /// <summary>
        /// Clearing NameEntryText first means that replies arriving during the upload never reach
        /// the name-matching branch of DecodeTSIPResponse.
        /// </summary>
        private async void UploadVdbOrConfig()
        {
            NameEntryText = "";
            ValueEntryText = "";
            PickedItemDetails file = await ServiceHelper.GetService<IFileExplorer>().OpenFilePicker(FileType.FILE_TYPE_VDB, FileAccessMode.OPEN,null);
            // A cancelled or failed pick gives null or an empty URI. It is only logged, and
            // nothing is sent.
            if (file == null || string.IsNullOrEmpty(file.FileUri))
            {
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("------ Error occured in file selection ");
                return;
            }
            // Null content sends the flow to the error branch. Nothing is uploaded in that case.
            string vdbContent = FileUtil.Instance.ReadAPFile(file);
            if (vdbContent != null)
            {
                // Both the URI and the file name are checked for the extension. The result only
                // changes the progress label; VDB and configuration files go through the same
                // upload call.
                if (file.FileUri.EndsWith(".vdb") || file.FileName.EndsWith(".vdb"))
                {
                    ShowProgress(ResourceLoader.Instance["upload_vdb_file_to_nav"], true);
                }
                else
                {
                    ShowProgress(ResourceLoader.Instance["upload_cfg_file_to_nav"], true);

                }
                VDBUploadPacketParser.Instance.APUploadVdbFile(vdbContent, false);
            }
            else
            {
                ServiceHelper.GetService<Shifter.DependencyInterface.IFileLogger>().LogAndFlush("------ Invalid VDB/CFG File ");
                await Task.Delay(200);
                AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["error"], ResourceLoader.Instance["vdb_upload_failed"], ResourceLoader.Instance["Ok"], null);
            }
        }
        /// <summary>
        /// Registered with both parsers through updateProgressDelegate. It passes each progress
        /// value on to the base class's progress bar.
        /// </summary>
        private void UpdateProgress(double progressValue)
        {
            UpdateProgressBar(progressValue);
        }
        /// <summary>
        /// First asks the device for "vms", so that the reply sets _VehicleModel and the parser's
        /// vehicle model before the save picker opens. The 200 ms wait gives that reply time to
        /// arrive. If it is still missing, the picker gets whatever _VehicleModel held before,
        /// which is null on first use.
        /// </summary>
        private async void DownloadConfig()
        {
            NameEntryText = "";
            ValueEntryText = "";
            APPacketParser.Instance.SetTSIPResponseDecoderDelegate(tsipResponseDelegate);
            APPacketParser.Instance.APGetTap("vms");
            await Task.Delay(200);
            PickedItemDetails file = await ServiceHelper.GetService<IFileExplorer>().OpenFilePicker(FileType.FILE_TYPE_AP_CONFIG, FileAccessMode.SAVE, _VehicleModel);
            if (file == null || string.IsNullOrEmpty(file.FileUri))
            {
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("------ Error occured in file selection ");
                return;
            }
            ShowProgress(ResourceLoader.Instance["downloading"],true);
            // The download starts only after a valid save location has been picked. The parser
            // writes to the chosen URI and reports through the progress delegates.
            APPacketParser.Instance.APDownloadConfigFile(file.FileUri);
            return;
        }
        delegate void TSIPResponseDelegate(TSIPPacket packet);
        delegate void UpdateProgressDelegate(double progressValue);
        /// <summary>
        /// An invalid packet leaves decodedResult empty, so both branches are skipped. A reply must
        /// split on ':' into exactly two non-empty parts, so a value that itself contains a colon
        /// is ignored. For example, the reply vms:"X1" sets the vehicle model to X1, with quotes
        /// removed and spaces trimmed.
        /// </summary>
        private void DecodeTSIPResponse(TSIPPacket packet)
        {
            string decodedResult = "";
            if (APConfigPacket.IsValidResponse(packet))
            {
                byte[] responseByteArray = packet.ExtractResponseData();
                decodedResult = Encoding.UTF8.GetString(responseByteArray, 0, responseByteArray.Length);
            }
            if (!string.IsNullOrEmpty(decodedResult) && decodedResult.Contains(":"))
            {
                string[] splittedResult = decodedResult.Split(':');
                // The "vms" key is compared case-sensitively. The model is stored in the parser
                // and also kept locally for DownloadConfig's picker.
                if(splittedResult.Length==2 && !string.IsNullOrEmpty(splittedResult[0]) && !string.IsNullOrEmpty(splittedResult[1]) && splittedResult[0].Equals("vms"))
                {
                    APPacketParser.Instance.SetVehicleModel(splittedResult[1].Replace("\"","").Trim());
                    _VehicleModel =splittedResult[1].Replace("\"","").Trim();
                }
            }
            if (!string.IsNullOrEmpty(decodedResult) && decodedResult.Contains(":") && !string.IsNullOrEmpty(NameEntryText) && decodedResult.Contains(NameEntryText))
            {
                string[] splittedResult = decodedResult.Split(':');
                if (splittedResult.Length == 2 && !string.IsNullOrEmpty(splittedResult[0]) && !string.IsNullOrEmpty(splittedResult[1]) && splittedResult[0].Equals(NameEntryText, StringComparison.OrdinalIgnoreCase))
                {
                    // The command ID decides the message: a read reply shows "value_received" and
                    // a store reply shows "config_set". A value containing "ERROR" shows no
                    // snackbar but is still copied into ValueEntryText below.
                    if (!IsSnackbarShown && !splittedResult[1].Contains("ERROR") && packet.GetCmdID() == APBasePacket.AP_CONFIG_REQ_CMD_ID) 
                    {
                        IsSnackbarShown = true;
                        ShowSnackBar(ResourceLoader.Instance["value_received"]);
                    }


                    else if (!IsSnackbarShown && !splittedResult[1].Contains("ERROR") && packet.GetCmdID() == APBasePacket.AP_CONFIG_STORE_CMD_ID)
                    {
                        ShowSnackBar(ResourceLoader.Instance["config_set"]);
                        IsSnackbarShown = true;
                    }
                    ValueEntryText = splittedResult[1];
                    OnPropertyChanged("ValueEntryText");
                }
                // Only replies that pass the name filter above are logged. The "vms" branch alone
                // logs nothing.
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("------ Decoded Data " + decodedResult);
            }
        }
    }
}
