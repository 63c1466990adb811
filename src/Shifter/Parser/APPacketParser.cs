/*
 * Talks TSIP with an autopilot device. It reads device information and named config values, writes
 * single config values, and downloads a config file in numbered chunks. Each request method
 * registers this object as a handler before it sends, so replies come back through
 * ProcessReceivedPacket. That method passes every packet to an optional decoder delegate and then
 * drives the download. A prepare-download response sets the file size and chunk count and asks for
 * chunk 1, and each chunk response is written and answered with the next request. Heartbeat
 * responses are also checked here.
 */
using System;
using Microsoft.Maui.Devices;
using Shifter.DependencyInterface;
using Shifter.Tsip;
using Shifter.Util;
using ShifterApp.Helpers;

namespace Shifter.Parser
{
    public class APPacketParser : TSIPCodec.ITSIPHandler
    {
        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public static APPacketParser Instance => instance ??= new APPacketParser();

        /// <summary>
        /// Static, so every instance shares it. It keeps this default until SetVehicleModel
        /// receives a non-empty string.
        /// </summary>
        private static string VehicleModel = "Default Vehicle";
        /// <summary>
        /// The chunk count, which is the file size divided by the chunk size and rounded up. It is
        /// used only for the progress ratio and the log line.
        /// </summary>
        private int TotalPacketCount;
        /// <summary>
        /// The chunk number accepted next. It is set to 1 by a prepare response and then advanced
        /// by RequestDownloadPacket.
        /// </summary>
        private int ExpectedPacketNumber;
        /// <summary>
        /// Grows by a full chunk size for each accepted chunk, the final partial chunk included, so
        /// it can end above AutopilotConfigFileSize.
        /// </summary>
        private int AutopilotConfigFileSizeProcessed;
        private int AutopilotConfigFileSize;
        /// <summary>
        /// These delegates are called through DynamicInvoke. Their parameters must match what is
        /// passed: a TSIPPacket here, a double for update progress, and a (ProgressType,
        /// ProgressState, string) triple for progress.
        /// </summary>
        private Delegate TsipResponseDelegate;
        private Delegate UpdateProgressDelegate;
        private Delegate ProgressDelegate;
        private string DownloadPath;
        public const int XFR_LAST_PACKET_ID = APBasePacket.AP_FILE_TRANSFER_LAST_PACKET_ID;
        public const int FILE_MAX_SIZE_UPLOAD = APBasePacket.AP_FILE_TRANSFER_PACKET_SZ;
        private static APPacketParser instance;
        /// <summary>
        /// Starts as true, so chunk responses that arrive before any prepare response are ignored.
        /// </summary>
        private bool IsFileDownloadCompleted = true;

        /// <summary>
        /// Sends four information queries back to back. The replies arrive later, one at a time,
        /// through ProcessReceivedPacket.
        /// </summary>
        public void GetInfo()
        {
            InitConnInterface();
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new ShifterVersionInfoPacket());
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new ProductInfoPacket());
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new ManufacturingInfoPacket());
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APDeviceInfoPacket());
        }

        /// <summary>
        /// Reads each named value by sending a config packet with an empty value, the same read
        /// form that APGetTap uses.
        /// </summary>
        public void GetOptions()
        {
            InitConnInterface();
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("HWType", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("OptionsSerialNum", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("AppVerBuildNumber", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("AppVerBuildType", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("AppVerCVMonth", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("AppVerCVDay", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("AppVerCVYear", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("AppVerExpireGPSWeek", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("vtt", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("vti", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("vms", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("dsu", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("MonVerCVMajor", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("MonVerCVMinor", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("MonVerCVMonth", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("MonVerCVDay", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("MonVerCVYear", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("ROHarpFWVerMajor", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("ROHarpFWVerMinor", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("ROHarpFWVerMonth", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("ROHarpFWVerDay", ""));
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket("ROHarpFWVerYear", ""));
        }

        /// <summary>
        /// Routes config, version and product-info responses to this object. Every request path
        /// calls it before it sends.
        /// </summary>
        private void InitConnInterface()
        {
            ServiceHelper.GetService<ICommunication>().AddTsipHandler(APBasePacket.AP_CONFIG_RESP_ID, this);
            ServiceHelper.GetService<ICommunication>().AddTsipHandler(TSIPPacket.VERSION_RESP_PACKET_ID, this);
            ServiceHelper.GetService<ICommunication>().AddTsipHandler(TSIPPacket.PRODUCT_INFO_RESP_PACKET_ID, this);
        }

        public void APGetTap(string tapCommand)
        {
            // A null, empty or blank name shows a toast and sends nothing.
            if (string.IsNullOrEmpty(tapCommand) || string.IsNullOrWhiteSpace(tapCommand))
            {
                AlertUtil.Instance.ShowToast(ShifterApp.Translation.ResourceLoader.Instance["autopilot_error_name_field_empty"]);
                return;
            }
            InitConnInterface();
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket(tapCommand, ""));
        }

        public void APSetTap(string tapCommand, string value)
        {
            // A name made only of ":" is rejected with the same empty-name message.
            if (string.IsNullOrEmpty(tapCommand) || string.IsNullOrWhiteSpace(tapCommand) || tapCommand.Equals(":", StringComparison.OrdinalIgnoreCase))
            {
                AlertUtil.Instance.ShowToast(ShifterApp.Translation.ResourceLoader.Instance["autopilot_error_name_field_empty"]);
                return;
            }
            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
            {
                AlertUtil.Instance.ShowToast(ShifterApp.Translation.ResourceLoader.Instance["autopilot_error_value_field_empty"]);
                return;
            }
            InitConnInterface();
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APConfigPacket(tapCommand, value));
        }

        /// <summary>
        /// Null or empty input keeps the current model. A whitespace-only name is still stored.
        /// </summary>
        public void SetVehicleModel(string vehicleModel)
        {
            if (!string.IsNullOrEmpty(vehicleModel))
            {
                VehicleModel = vehicleModel;
            }
        }

        public string GetVehicleModel()
        {
            return VehicleModel;
        }

        public void SendHeartBeatCommand()
        {
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new FieldComputerHeartBeatCommand());
        }

        /// <summary>
        /// Only stores the destination and asks the device to prepare. The transfer starts when the
        /// prepare response reaches ProcessReceivedPacket.
        /// </summary>
        public void APDownloadConfigFile(string fileURI)
        {
            DownloadPath = fileURI;
            InitConnInterface();
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APPrepareFileDownloadPacket());
        }

        /// <summary>
        /// Replaces any earlier delegate. Passing null turns the callback off.
        /// </summary>
        public void SetTSIPResponseDecoderDelegate(Delegate tsipDecoderDelegate)
        {
            TsipResponseDelegate = tsipDecoderDelegate;
        }

        public void SetUpdateProgressDelegate(Delegate updateProgressDelegate)
        {
            UpdateProgressDelegate = updateProgressDelegate;
        }

        public void SetProgressDelegate(Delegate progressDelegate)
        {
            ProgressDelegate = progressDelegate;
        }

        /// <summary>
        /// The three checks are separate ifs, so one packet is tested against each response kind
        /// after the decoder delegate has seen it.
        /// </summary>
        public void ProcessReceivedPacket(TSIPPacket packet)
        {
            var dataBytes = packet.ExtractResponseData();
            TsipResponseDelegate?.DynamicInvoke(packet);

            if (APPrepareFileDownloadPacket.IsValidResponse(packet))
            {
                AutopilotConfigFileSize = packet.GetInt(APPrepareFileDownloadPacket.FILE_SIZE_IDX);
                // For example, with a chunk size of 100 and a file of 250 bytes, Ceiling(2.5)
                // gives 3 chunks.
                TotalPacketCount = (int)Math.Ceiling(AutopilotConfigFileSize / (double)FILE_MAX_SIZE_UPLOAD);
                // Asks for chunk 1, then resets the completion flag, the expected number and the
                // byte count for the new transfer.
                ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APFileDownloadPacket(1));
                IsFileDownloadCompleted = false;
                ExpectedPacketNumber = 1;
                AutopilotConfigFileSizeProcessed = 0;
            }

            // Chunk responses with an empty payload, or arriving after completion, are dropped.
            if (APFileDownloadPacket.IsValidResponse(packet) && !(dataBytes.Length == 0) && !IsFileDownloadCompleted)
            {
                ProcessDownloadPacket(packet);
            }

            if (FieldComputerHeartBeatCommand.IsValidResponse(packet))
            {
                // Reads the state from byte index 8. Only the value 8 shows the manual-override
                // alert and pauses autocalibration.
                int heartBeatState = packet.GetByte(8);

                if (heartBeatState == 8)
                {
                    AlertUtil.Instance.DisplayAlert("", ShifterApp.Translation.ResourceLoader.Instance["autocal_manual_override"], ShifterApp.Translation.ResourceLoader.Instance["Ok"], null);
                    AutocalibrationPacketParser.Instance.PauseAutocal();
                    AutocalibrationPacketParser.Instance.SteeringOverrideDetection();
                }

                // Every heartbeat state is logged, whether or not it triggered the alert.
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("Heartbeat warning state: " + heartBeatState);
            }
        }

        private void ProcessDownloadPacket(TSIPPacket packet)
        {
            // Progress is reported from the received number before that number is checked, so a
            // repeated or out-of-order chunk still updates the bar.
            int currentPacketNumber = packet.GetShortInt(APFileDownloadPacket.PACKET_NUMBER_IDX);
            UpdateProgressDelegate?.DynamicInvoke((double)currentPacketNumber / TotalPacketCount);

            // The expected chunk, or the last-packet id, adds one full chunk to the byte count; a
            // chunk with another number adds nothing.
            if (currentPacketNumber == ExpectedPacketNumber || currentPacketNumber == XFR_LAST_PACKET_ID)
                AutopilotConfigFileSizeProcessed += FILE_MAX_SIZE_UPLOAD;
            // Finishes when the device sends the last-packet id or when the counted bytes reach
            // the file size.
            if (currentPacketNumber == XFR_LAST_PACKET_ID || AutopilotConfigFileSizeProcessed >= AutopilotConfigFileSize)
            {
                // Continuing the 250-byte example, processed is 300 after chunk 3, so 100 - (300 -
                // 250) = 50 bytes are written. For a 200-byte file, processed is 200 and the full
                // 100 bytes are written.
                int lastPacketSize = FILE_MAX_SIZE_UPLOAD - (AutopilotConfigFileSizeProcessed - AutopilotConfigFileSize);
                // Writes only lastPacketSize bytes of the final payload, passing true where the
                // middle chunks pass false.
                FileUtil.Instance.WriteToFile(DownloadPath, packet.ExtractResponseData(), true, lastPacketSize);
                IsFileDownloadCompleted = true;
                ProgressDelegate?.DynamicInvoke(ProgressType.DOWNLOAD_PROGRESS, ProgressState.DONE, null);
                ProgressDelegate?.DynamicInvoke(ProgressType.SNACKBAR, ProgressState.SUCCESS, ShifterApp.Translation.ResourceLoader.Instance["file_downloaded"]);
                // On iOS, a dialog with the file-location text is shown as well as the snackbar.
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                    AlertUtil.Instance.DisplayAlert(ShifterApp.Translation.ResourceLoader.Instance["file_downloaded"], ShifterApp.Translation.ResourceLoader.Instance["file_location"], ShifterApp.Translation.ResourceLoader.Instance["Ok"], null);
            }
            else if (currentPacketNumber == ExpectedPacketNumber)
            {
                // A middle chunk is written at full chunk size, and the next number is requested,
                // which also becomes the expected number.
                FileUtil.Instance.WriteToFile(DownloadPath, packet.ExtractResponseData(), false, FILE_MAX_SIZE_UPLOAD);
                RequestDownloadPacket(currentPacketNumber + 1);
            }
            else
            {
                // A chunk with an unexpected number is not written, and the expected chunk is
                // requested again.
                RequestDownloadPacket(ExpectedPacketNumber);
            }

            // Logged for every handled chunk, including unexpected ones that were re-requested.
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("---------- AP config packet : " + currentPacketNumber + " of " + TotalPacketCount);
        }

        /// <summary>
        /// Records the expected number before sending, so the reply is matched against it in
        /// ProcessDownloadPacket.
        /// </summary>
        private void RequestDownloadPacket(int requestedPacketNumber)
        {
            ExpectedPacketNumber = requestedPacketNumber;
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new APFileDownloadPacket(requestedPacketNumber));
        }
    }
}
