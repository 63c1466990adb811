/*
 * Drives the firmware update page: the user picks a firmware file, the file is checked against the
 * connected device's model and installed version, a confirmation alert hands it to the platform
 * update service, and progress and state callbacks switch the page between its layouts. Accepted
 * alerts are routed through PositiveButtonClicked, which branches on the shared CurrentAlertType,
 * so that field is set just before each alert is shown. SetData has to run before the file
 * commands, because HardwareModel is compared there. The IsUpdateCalled and isCallbackCalled flags
 * link the confirmation step to PageAppearing and to a 15-second watchdog that shows a language
 * warning when no progress arrives.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Shifter.DependencyInterface;
using Shifter.Database;
using Shifter.Database.Model;
using Shifter.Models;
using ShifterApp.Translation;
using Shifter.Util;
using Shifter.Views;
using ShifterApp.Helpers;
using Microsoft.Maui.Controls;
using SQLite;

namespace Shifter.ViewModels
{
    public class UpdatePageViewModel : TBBasePageViewModel
    {
        /// <summary>
        /// Prefixed, with no separator, to every log line written by this view model.
        /// </summary>
        public static string TAG = "UpdatePageViewModel";
        /// <summary>
        /// Assigned from outside; GetLogs and BackClicked push and pop pages with it, so it must be
        /// set before either runs.
        /// </summary>
        public INavigation Navigation;
        public const int StatusUnknown = 0;
        public const int StatusStarting = 1;
        public const int StatusUploading = 2;
        public const int StatusErasing = 3;
        public const int StatusProgramming = 4;
        public const int StatusRestarting = 5;
        public const int StatusFinished = 6;
        public const int StatusFailed = 7;
        public const int StatusCommsNotEstablished = 8;
        public const int StatusUploadPrepCancelled = 9;
        public const int StatusUploadCancelled = 10;

        public PickedItemDetails PickedItemObj { get; set; }

        public string LogDetails { get; set; }

        public string FirmwareVersion { get; set; }

        /// <summary>
        /// These layout flags raise no notification themselves; outside the constructor, every
        /// change to one is followed by an OnPropertyChanged call with its name.
        /// </summary>
        public bool FileNotSelectedLayoutVisibility { get; set; }

        public bool PickedFileDetailsLayoutVisibility { get; set; }

        public bool UpdatingLayoutVisibility { get; set; }

        public bool UpdateCompleteLayoutVisibility { get; set; }

        public bool UnableToUpdateLayoutVisibility { get; set; }

        public bool LanguageWarningLayoutVisibility { get; set; }

        /// <summary>
        /// Set to the callback's progress divided by 100; PercentageCompleted holds the same value
        /// as percentage text.
        /// </summary>
        public double UpdateProgress { get; set; }
        public string PercentageCompleted { get; set; }

        public string DeviceName { get; set; }

        public HardwareInfo HardwareInfo { get; set; }

        /// <summary>
        /// Set when the user confirms an update and cleared by StartUpdate once the updating layout
        /// is shown; while it stays true, PageAppearing either restarts that step or, for
        /// non-English cultures, shows the language warning again.
        /// </summary>
        public bool IsUpdateCalled { get; set; }

        /// <summary>
        /// Also read by CheckStatus: once a device mismatch has been reported, the watchdog does
        /// not replace the failure view with the language warning.
        /// </summary>
        public bool DeviceMismatchVisibility { get; set; }

        /// <summary>
        /// Fixed in the constructor from the current culture; notification access is requested and
        /// the progress delegate is registered only when this is true.
        /// </summary>
        public bool isEnglishLanguage { get; set; }

        public string FailureText { get; set; }

        ICommand AddFileCommand;
        ICommand FileDeleteCommand;
        ICommand UpdateCommand;
        ICommand StopUpdateCommand;
        ICommand RetryCommand;
        ICommand ViewLogsCommand;

        /// <summary>
        /// Bound once in the constructor and passed to the firmware progress and Bluetooth
        /// services, which call back into this view model through them.
        /// </summary>
        ProgressDelegate progressDelegate;
        UpdateFrimwareStateDelegate updateFirmwareStateDelegate;

        String _HardwareModel;
        String _DeviceSerialNumber;
        String _FWVersion;

        public AlertType CurrentAlertType { get; set; }

        public string HardwareModel
        {
            get => _HardwareModel;
            set
            {
                _HardwareModel = value;
                OnPropertyChanged();
            }
        }

        public string DeviceSerialNumber
        {
            get => _DeviceSerialNumber;
            set
            {
                _DeviceSerialNumber = value;
                OnPropertyChanged();
            }
        }

        public string FWVersion
        {
            get => _FWVersion;
            set
            {
                _FWVersion = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Hardware and version data read from the picked image by CheckFirmwareFile; null when
        /// ReadImageFile returns null.
        /// </summary>
        private HardwareInfo fileHardwareInfo;

        private bool isDowngrade;

        /// <summary>
        /// Set by every progress callback and reset when an update is confirmed; CheckStatus reads
        /// it after its 15-second wait.
        /// </summary>
        private bool isCallbackCalled;

        /// <summary>
        /// True while the notification permission alert is open, so PageAppearing does not open a
        /// second one on top of it.
        /// </summary>
        private bool isPermissionActivityLaunched;

        /// <summary>
        /// Wires the commands and callbacks. Then, for an English culture only, it either asks for
        /// notification access or, when access is already granted, starts the notification service
        /// at once.
        /// </summary>
        public UpdatePageViewModel()
        {
            PickedFileDetailsLayoutVisibility = false;
            FileNotSelectedLayoutVisibility = true;
            AddFileCommand = new Command(AddFile);
            FileDeleteCommand = new Command(EraseFileDetails);
            UpdateCommand = new Command(Update);
            StopUpdateCommand = new Command(StopUpdateProcess);
            RetryCommand = new Command(Retry);
            ViewLogsCommand = new Command(GetLogs);
            this.progressDelegate = CallbackNewProgressAvailable;
            this.updateFirmwareStateDelegate = UpdateFirmwareStateChanged;
            isEnglishLanguage = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("en");
            if (isEnglishLanguage)
            {
                if (!ServiceHelper.GetService<ICommonUtil>().IsNotificationListener())
                {
                    ShowPermissionAlert();
                }
                else
                {
                    ServiceHelper.GetService<ICommonUtil>().InitService();
                }
            }
        }

        /// <summary>
        /// Asks for notification access. CurrentAlertType is set before the alert so that accepting
        /// reaches InitService through PositiveButtonClicked, while declining leaves the page
        /// through BackClicked. The launched flag is cleared as soon as the alert is answered.
        /// </summary>
        private async void ShowPermissionAlert()
        {
            isPermissionActivityLaunched = true;
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Notification Access permission is not enabled");
            var title = ResourceLoader.Instance["notification_permission_title"];
            var message = ResourceLoader.Instance["notification_permission_message"];
            var positive = ResourceLoader.Instance["Allow"];
            var negative = ResourceLoader.Instance["Deny"];
            CurrentAlertType = AlertType.NOTIFICATION_PERMISSION;
            bool accepted = await AlertUtil.Instance.DisplayAlert(title, message, positive, negative);
            isPermissionActivityLaunched = false;
            if (accepted)
            {
                PositiveButtonClicked();
            }
            else
            {
                BackClicked();
            }
        }

        /// <summary>
        /// Stores the device details used by validation and messages, then builds the localized
        /// texts that embed DeviceName. Those three texts are plain auto-properties, so their
        /// change notifications are raised explicitly here.
        /// </summary>
        public void SetData(string deviceName, string hardwareModel, string deviceSerialNumber, string fWVersion, HardwareInfo hardwareInfo)
        {
            DeviceName = deviceName;
            HardwareModel = hardwareModel;
            DeviceSerialNumber = deviceSerialNumber;
            FWVersion = fWVersion;
            HardwareInfo = hardwareInfo;
            PermissionDeniedMessage = String.Format(ResourceLoader.Instance["notification_permission_not_enabled"], DeviceName);
            PIQMessage = ResourceLoader.Instance["piq_selection_text"];
            WaitForRebootMessage = ResourceLoader.Instance["Update_wait_reboot_text"];
            OnPropertyChanged(nameof(PermissionDeniedMessage));
            OnPropertyChanged(nameof(PIQMessage));
            OnPropertyChanged(nameof(WaitForRebootMessage));
        }

        public string PermissionDeniedMessage { get; set; }

        public string PIQMessage { get; set; }

        public string WaitForRebootMessage { get; set; }

        public string LanguageWarningMessage { get; set; }

        public string CancelText { get; set; }

        public void ShowFirmwareVersion()
        {


        }

        /// <summary>
        /// Opens the picker with a file type chosen by model: NAV-960 uses FILE_TYPE_RAUCBTAR and
        /// other models use image files. A cancelled pick leaves PickedItemObj null and ends here.
        /// Otherwise, after a 200 ms pause, a file that passes CheckFirmwareFile moves the page to
        /// the picked-file layout.
        /// </summary>
        async void AddFile()
        {

            if (HardwareModel.Equals("NAV-960"))
            {
                PickedItemObj = await ServiceHelper.GetService<IFileExplorer>().OpenFilePicker(FileType.FILE_TYPE_RAUCBTAR, FileAccessMode.OPEN, null);
            }
            else
            {
                PickedItemObj = await ServiceHelper.GetService<IFileExplorer>().OpenFilePicker(FileType.FILE_TYPE_IMAGE, FileAccessMode.OPEN, null);
            }
            OnPropertyChanged(nameof(PickedItemObj));
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Add File for firmware update " + PickedItemObj?.ToString());

            if (PickedItemObj != null)
            {
                await Task.Delay(200);
                if (await CheckFirmwareFile())
                {
                    UpdateStarted();

                }
            }
        }

        /// <summary>
        /// Swaps the file-not-selected layout for the picked-file layout; reached from AddFile for
        /// a valid file, or from PositiveButtonClicked when a downgrade is accepted.
        /// </summary>
        private void UpdateStarted()
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Selected Friware file is Valid");
            FileNotSelectedLayoutVisibility = false;
            PickedFileDetailsLayoutVisibility = true;
            OnPropertyChanged(nameof(FileNotSelectedLayoutVisibility));
            OnPropertyChanged(nameof(PickedFileDetailsLayoutVisibility));
        }

        /// <summary>
        /// Returns the page to the file-not-selected state and drops the picked file.
        /// </summary>
        void EraseFileDetails()
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Earase the File selected Details");
            PickedFileDetailsLayoutVisibility = false;
            FileNotSelectedLayoutVisibility = true;
            OnPropertyChanged(nameof(PickedFileDetailsLayoutVisibility));
            OnPropertyChanged(nameof(FileNotSelectedLayoutVisibility));
            PickedItemObj = null;
        }

        /// <summary>
        /// Clears any earlier mismatch message. In English only, it then registers the progress
        /// delegate with the picked file's name, which requires PickedItemObj to be set. The
        /// confirmation alert has just an OK button; accepting it runs the CONFRIMATION_MESSAGE
        /// branch of PositiveButtonClicked, and that branch starts the update.
        /// </summary>
        async void Update()
        {
            DeviceMismatchVisibility = false;
            OnPropertyChanged(nameof(DeviceMismatchVisibility));
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Update Firmware is called");
            var title = ResourceLoader.Instance["alert"];
            var message = String.Format(ResourceLoader.Instance["Device_Selection_firmware_file_message"], DeviceName);
            var positive = ResourceLoader.Instance["Ok"];
            if (isEnglishLanguage)
            {
                ServiceHelper.GetService<IFirmwareProgress>().SetProgressDelegate(progressDelegate, PickedItemObj.FileName);
            }
            CurrentAlertType = AlertType.CONFRIMATION_MESSAGE;
            bool accepted = await AlertUtil.Instance.DisplayAlert(title, message, positive, null);
            if (accepted)
            {
                PositiveButtonClicked();
            }
        }

        /// <summary>
        /// Called by the Bluetooth manager with whether the target device is allowed. A refusal
        /// shows a mismatch text naming both the selected and the expected device, then moves to
        /// the failed layout. The delegate is cleared in both cases, so only the first report is
        /// handled.
        /// </summary>
        public void UpdateFirmwareStateChanged(bool isAllowed, string selectedDevice)
        {
            if (!isAllowed)
            {
                DeviceMismatchVisibility = true;
                OnPropertyChanged(nameof(DeviceMismatchVisibility));
                FailureText = String.Format(ResourceLoader.Instance["selected_wrong_device"], selectedDevice, DeviceName);
                OnPropertyChanged(nameof(FailureText));
                UpdateFailed();

            }
            ServiceHelper.GetService<IBluetoothManager>().SetUpdateFirmwareStateDelegate(null);
        }

        /// <summary>
        /// Decides whether the picked file may reach the picked-file layout. NAV-960 files pass
        /// without inspection. Other files are read as images and rejected with an alert when
        /// unreadable, when built for another hardware type (compared with GetHardwareModel), or
        /// when they carry the installed version name. The equal-version check runs before the
        /// downgrade comparison.
        /// </summary>
        private async Task<bool> CheckFirmwareFile()
        {
            var isValid = false;
            if (HardwareModel.Equals("NAV-960"))
            {
                ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Selected Firmware file : Vaild");
                isValid = true;
            }
            else
            {
                fileHardwareInfo = FileUtil.Instance.ReadImageFile(PickedItemObj.FileUri, PickedItemObj.FileName);
                var okText = ResourceLoader.Instance["Ok"];
                var downgradeText = ResourceLoader.Instance["Downgrade"];
                var cancelText = ResourceLoader.Instance["Cancel"];
                string title, message;
              
                if (fileHardwareInfo == null)
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Selected Firmware file : InValid");
                    title = ResourceLoader.Instance["Invalid_file_title"];
                    message = ResourceLoader.Instance["Invalid_file_message"];
                    AlertUtil.Instance.DisplayAlert(title, message, okText, null);
                }
                else if (!fileHardwareInfo.hardwareModel.Equals(GetHardwareModel()))
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Selected Firmware file : InValid Hardware");
                    title = ResourceLoader.Instance["Invalid_firmware_file_title"];
                    message = String.Format(ResourceLoader.Instance["Invalid_firmware_file_message"], PickedItemObj.FileName, HardwareModel);
                    AlertUtil.Instance.DisplayAlert(title, message, okText, null);
                }
                else if (fileHardwareInfo.VersionName.Equals(HardwareInfo.VersionName))
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Selected Firmware file : Existing Version");
                    title = ResourceLoader.Instance["Invalid_firmware_version_title"];
                    message = String.Format(ResourceLoader.Instance["Invalid_firmware_version_message"], fileHardwareInfo.VersionName);
                    AlertUtil.Instance.DisplayAlert(title, message, okText, null);
                }
                else if ((HardwareInfo.MajorVersion, HardwareInfo.MinorVersion, HardwareInfo.VersionBuild, HardwareInfo.VersionType)
                    .CompareTo((fileHardwareInfo.MajorVersion, fileHardwareInfo.MinorVersion, fileHardwareInfo.VersionBuild, fileHardwareInfo.VersionType)) > 0)
                {

                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Selected Firmware file : Downgrade");
                    title = ResourceLoader.Instance["Downgrade_firmware_file_title"];
                    message = String.Format(ResourceLoader.Instance["Downgrade_firmware_file_message"], HardwareInfo.VersionName, fileHardwareInfo.VersionName);
                    
                    // Acceptance reaches UpdateStarted through PositiveButtonClicked while isValid
                    // stays false, so AddFile does not call UpdateStarted a second time.
                    CurrentAlertType = AlertType.DOWNGRADE_FIRMWARE;
                    bool accepted = await AlertUtil.Instance.DisplayAlert(title, message, downgradeText, cancelText);
                    if (accepted)
                    {
                        PositiveButtonClicked();
                    }

                }
                else
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Selected Firmware file : Vaild");
                    isValid = true;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Maps the device's model name to the hardware type string that CheckFirmwareFile compares
        /// with the one read from the image. Any model not listed here falls through to CERES.
        /// </summary>
        public string GetHardwareModel()
        {
            string hardwareModelType = null;
            if (HardwareModel.Equals("NavController III"))
            {
                hardwareModelType = "SITO";
            }
            else if (HardwareModel.Equals("NAV-900") || HardwareModel.Equals("AG-482"))
            {
                hardwareModelType = "SHIFTER";
            }
            else if (HardwareModel.Equals("NAV-500"))
            {
                hardwareModelType = "NICKEL";
            }
            else
            {
                hardwareModelType = "CERES";
            }
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Device Hardware Type : " + hardwareModelType);
            return hardwareModelType;


        }

        /// <summary>
        /// Re-checks notification access each time the page appears. For English, missing access
        /// reopens the permission alert unless one is already open, and granted access calls
        /// StartUpdate, which does nothing unless an update was confirmed. For other cultures, a
        /// confirmed update shows the language warning in place of the picked-file layout.
        /// </summary>
        public void PageAppearing()
        {
            bool isPermissionEnabled = ServiceHelper.GetService<ICommonUtil>().IsNotificationListener();
            if (isEnglishLanguage)
            {
                if (!isPermissionEnabled)
                {

                    if (!isPermissionActivityLaunched)
                    {
                        ShowPermissionAlert();
                    }
                }
                else
                {
                    StartUpdate();
                }
            }
            if(IsUpdateCalled && isEnglishLanguage == false)
            {
                LanguageWarningMessage = String.Format(ResourceLoader.Instance["Other_lang_warning_message"], "\n\n", DeviceName);
                OnPropertyChanged(nameof(LanguageWarningMessage));
                PickedFileDetailsLayoutVisibility = false;
                OnPropertyChanged(nameof(PickedFileDetailsLayoutVisibility));
                LanguageWarningLayoutVisibility = true;
                OnPropertyChanged(nameof(LanguageWarningLayoutVisibility));
            }
        }

        /// <summary>
        /// Acts only after a confirmed update. Non-English cultures get the language warning and
        /// return with IsUpdateCalled still set. Otherwise progress resets to 0 %, the updating
        /// layout replaces the picked-file layout, and IsUpdateCalled is cleared so later
        /// PageAppearing calls do not restart this step; then the watchdog begins.
        /// </summary>
        private void StartUpdate()
        {
            if (IsUpdateCalled)
            {
                if(isEnglishLanguage == false)
                {
                    LanguageWarningMessage = String.Format(ResourceLoader.Instance["Other_lang_warning_message"], "\n\n", DeviceName);
                    OnPropertyChanged(nameof(LanguageWarningMessage));
                    PickedFileDetailsLayoutVisibility = false;
                    OnPropertyChanged(nameof(PickedFileDetailsLayoutVisibility));
                    LanguageWarningLayoutVisibility = true;
                    OnPropertyChanged(nameof(LanguageWarningLayoutVisibility));
                    return;
                }
                ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Enabling the Updating Layout");
                UpdateProgress = 0;
                PercentageCompleted = "0 %";
                OnPropertyChanged(nameof(UpdateProgress));
                OnPropertyChanged(nameof(PercentageCompleted));
                PickedFileDetailsLayoutVisibility = false;
                OnPropertyChanged(nameof(PickedFileDetailsLayoutVisibility));
                UpdatingLayoutVisibility = true;
                OnPropertyChanged(nameof(UpdatingLayoutVisibility));
                ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Set the Progress Delegate For Notification");
                IsUpdateCalled = false;
                CheckStatus();
            }
        }

        /// <summary>
        /// Watchdog: after 15 seconds, if no progress callback has arrived and no device mismatch
        /// was reported, the updating layout is replaced with the language warning. It stops
        /// nothing that is already running.
        /// </summary>
        private async void CheckStatus()
        {
            await Task.Delay(15000);
            if (isCallbackCalled == false && DeviceMismatchVisibility == false)
            {
                ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "No callback received hence posting lang warning message");
                UpdatingLayoutVisibility = false;
                OnPropertyChanged(nameof(UpdatingLayoutVisibility));
                LanguageWarningMessage = String.Format(ResourceLoader.Instance["Other_lang_warning_message"], "\n\n", DeviceName);
                OnPropertyChanged(nameof(LanguageWarningMessage));
                LanguageWarningLayoutVisibility = true;
                OnPropertyChanged(nameof(LanguageWarningLayoutVisibility));
            }
        }

        void UpdateViews()
        {

        }
        public void PageDisappearing()
        {
        }

        /// <summary>
        /// Statuses passed to CallbackNewProgressAvailable; STATUS_START has no case there and
        /// changes nothing.
        /// </summary>
        public enum ProgressStatus
        {
            STATUS_START = 0,
            STATUS_UPLOADING = 1,
            STATUS_SUCCESS = 2,
            STATUS_FAILURE = 3

        }

        /// <summary>
        /// Selects the branch PositiveButtonClicked takes for the alert shown last.
        /// </summary>
        public enum AlertType
        {
            NOTIFICATION_PERMISSION = 0,
            DOWNGRADE_FIRMWARE = 1,
            CONFRIMATION_MESSAGE = 2,
        }

        

        /// <summary>
        /// Progress defaults to 0 for statuses that carry none.
        /// </summary>
        private delegate void ProgressDelegate(ProgressStatus status, int progress = 0);

        /// <summary>
        /// Receives progress from the firmware progress service. Each call sets the watchdog flag
        /// and clears the Bluetooth state delegate, so a device-state report arriving after
        /// progress has begun is no longer handled. Uploading progress is divided by 100, e.g. 45
        /// becomes 0.45 and is shown as 45 %. Success and failure both unregister the progress
        /// delegate.
        /// </summary>
        public void CallbackNewProgressAvailable(ProgressStatus status, int progress)
        {
            isCallbackCalled = true;
            ServiceHelper.GetService<IBluetoothManager>().SetUpdateFirmwareStateDelegate(null);
            switch (status)
            {
                case ProgressStatus.STATUS_UPLOADING:
                    UpdateProgressValue(progress/100.0);
                    break;
                case ProgressStatus.STATUS_SUCCESS:
                    ServiceHelper.GetService<IFirmwareProgress>().SetProgressDelegate(null, null);
                    UpdateComplete();
                    break;
                case ProgressStatus.STATUS_FAILURE:
                    FailureText = "Unable to complete update.";
                    OnPropertyChanged(nameof(FailureText));
                    UpdateFailed();
                    break;
            }
        }

        /// <summary>
        /// Unregisters the progress delegate and shows the failed layout; used both for reported
        /// failures and for device mismatches.
        /// </summary>
        private void UpdateFailed()
        {
            ServiceHelper.GetService<IFirmwareProgress>().SetProgressDelegate(null,null);
            UpdatingLayoutVisibility = false;
            UnableToUpdateLayoutVisibility = true;
            OnPropertyChanged(nameof(UpdatingLayoutVisibility));
            OnPropertyChanged(nameof(UnableToUpdateLayoutVisibility));
        }

        /// <summary>
        /// The second argument names the device the user chose and defaults to null.
        /// </summary>
        private delegate void UpdateFrimwareStateDelegate(bool isAllowed, String selectedDevice = null);

        /// <summary>
        /// Stores the fraction and its percentage text, rounded to two decimals: 0.4567 gives 45.67
        /// %.
        /// </summary>
        private async Task UpdateProgressValue(double ProgressValue)
        {
            UpdateProgress = ProgressValue;
            PercentageCompleted = Math.Round(ProgressValue * 100,2) + " %";
            OnPropertyChanged(nameof(UpdateProgress));
            OnPropertyChanged(nameof(PercentageCompleted));
            await Task.Delay(200);
        }

        /// <summary>
        /// Replaces the updating layout with the completion layout.
        /// </summary>
        private void UpdateComplete()
        {
            UpdatingLayoutVisibility = false;
            UpdateCompleteLayoutVisibility = true;
            OnPropertyChanged(nameof(UpdatingLayoutVisibility));
            OnPropertyChanged(nameof(UpdateCompleteLayoutVisibility));
        }

        void StopUpdateProcess()
        {
            StopUpdateProcessAlert();

        }

        public void ContinueUpdateProcess()
        {

        }

        /// <summary>
        /// Leaves the failed layout for the file-not-selected layout; the previously picked file
        /// object is kept.
        /// </summary>
        public void Retry()
        {
            UnableToUpdateLayoutVisibility = false;
            FileNotSelectedLayoutVisibility = true;
            OnPropertyChanged(nameof(UnableToUpdateLayoutVisibility));
            OnPropertyChanged(nameof(FileNotSelectedLayoutVisibility));
        }

        /// <summary>
        /// Pushes the log page onto the navigation stack.
        /// </summary>
        async void GetLogs()
        {
            await Navigation.PushAsync(new UpdateLogsPage());
        }

        /// <summary>
        /// Read-only command properties for binding; each command is created once in the
        /// constructor.
        /// </summary>
        public ICommand AddFileButtonCommand
        {
            get { return this.AddFileCommand; }
        }
        public ICommand DeleteFileCommand
        {
            get { return this.FileDeleteCommand; }
        }
        public ICommand UpdateButtonCommand
        {
            get { return this.UpdateCommand; }
        }
        public ICommand StopUpdateProcessCommand
        {
            get { return this.StopUpdateCommand; }
        }
        public ICommand RetryButtonCommand
        {
            get { return this.RetryCommand; }
        }
        public ICommand ViewLogsButtonCommand
        {
            get { return this.ViewLogsCommand; }
        }

        private async void StopUpdateProcessAlert()
        {

        }


        /// <summary>
        /// Single handler for accepted alerts, branching on CurrentAlertType. For permission, it
        /// starts the notification service; for a downgrade, it accepts the file. For confirmation,
        /// it registers the state delegate so it is in place before UpdateFirmware is called with
        /// the file URI, prepares the cannot-cancel text, marks the update as called with no
        /// callback yet, and shows the updating layout.
        /// </summary>
        public void PositiveButtonClicked()
        {
     
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Postive Button clicked on Alert "+CurrentAlertType.ToString());
            switch (CurrentAlertType)
            {
                case AlertType.NOTIFICATION_PERMISSION:
                    ServiceHelper.GetService<ICommonUtil>().InitService();
                    break;
                case AlertType.DOWNGRADE_FIRMWARE:
                    UpdateStarted();
                    break;
                case AlertType.CONFRIMATION_MESSAGE:
                    ServiceHelper.GetService<IBluetoothManager>().SetUpdateFirmwareStateDelegate(updateFirmwareStateDelegate);
                    CancelText = String.Format(ResourceLoader.Instance["firmware_update_cannot_cancel"], "\n", DeviceName);
                    OnPropertyChanged(nameof(CancelText));
                    ServiceHelper.GetService<ICommonUtil>().UpdateFirmware(PickedItemObj.FileUri);
                    IsUpdateCalled = true;
                    isCallbackCalled = false;
                    StartUpdate();
                    break;
                
            }
        }

        /// <summary>
        /// Pops this page on the main thread; when the navigation stack is empty, the page stays in
        /// place.
        /// </summary>
        public async void BackClicked()
        {
            if (Navigation.NavigationStack.Count > 0)
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await Navigation.PopAsync();
                });
            }
        }
    }
}
