/*
 * Fills a device information list with controller type, serial number, application, monitor and
 * IMU firmware versions and dates, application expiry and vehicle model. While the page is shown,
 * DecodeTSIPResponse receives TSIP packets from the shared APPacketParser. A device info packet is
 * parsed at fixed binary offsets into the application version and expiry parts, and each autopilot
 * config reply carries one "name:value" pair. GetInfoString stores each value into the matching
 * part array and returns the title of the row it feeds. UpdateInfoListItem finds that row, and
 * SetInfoValue rebuilds its text from the parts once all of them are present. The part arrays
 * persist across packets, so parts arriving in any order assemble into one row.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using ShifterApp.Helpers;
using ShifterApp.Translation;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Parser;
using Shifter.Tsip;

namespace Shifter.ViewModels
{
    class DeviceInfoPageViewModel : TBBasePageViewModel
    {
        delegate void TSIPResponseDelegate(TSIPPacket packet);

        public ObservableCollection<InformationPageModel> InfoList { get; set; }

        TSIPResponseDelegate tsipResponseDelegate;
        /// <summary>
        /// Parts of composite rows, filled piecemeal. AppVersion holds major and minor from the
        /// info packet, build number and build type from config replies, and a release/test tag;
        /// the date arrays hold month, day and year. A row is rebuilt only when HasData finds every
        /// slot filled.
        /// </summary>
        private string[] AppVersion;
        private string[] AppDate;
        private string[] AppExpDate;
        private string[] IMUVersion;
        private string[] IMUDate;
        private string[] MonVersion;
        private string[] MonDate;

        /// <summary>
        /// Same HWType codes as the details page; any other code shows as "NavController II".
        /// </summary>
        private const String DEMETER_HW_TYPE_SITO = "2";

        private const String DEMETER_HW_TYPE_SHIFTER = "3";

        private const String DEMETER_HW_TYPE_NICKEL = "4";

        private const String DEMETER_HW_TYPE_WHIPPET = "5";

        /// <summary>
        /// Used only in the expiry week arithmetic in ParseInfoResponse.
        /// </summary>
        private const int WEEKS_IN_YEAR = 52;

        private const int WEEKS_IN_MONTH = 4;

        private bool _IsAutopilotEnabled;

        /// <summary>
        /// SetInfoValue reads this object's DeviceName directly when the controller type code is
        /// "3", so it must be set through setConnectedDevice before such a reply arrives.
        /// </summary>
        public DeviceModel? ConnectedDevice;

        public bool IsAutopilotEnabled
        {
            get => _IsAutopilotEnabled;
            set
            {
                _IsAutopilotEnabled = value;
                OnPropertyChanged(nameof(IsAutopilotEnabled));
            }
        }

        /// <summary>
        /// Each array is sized to the number of parts its row combines. All ten rows start as "--",
        /// and their localized titles are the keys that GetInfoString returns and SetInfoValue
        /// matches against.
        /// </summary>
        public DeviceInfoPageViewModel()
        {
            tsipResponseDelegate = new TSIPResponseDelegate(DecodeTSIPResponse);
            InfoList = new ObservableCollection<InformationPageModel>();
            AppVersion = new string[5];
            AppDate = new string[3];
            AppExpDate = new string[3];
            IMUVersion = new string[2];
            IMUDate = new string[3];
            MonVersion = new string[2];
            MonDate = new string[3];
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["controller_type"], "--"));
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["serial_number"], "--"));
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["app_version"], "--"));
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["app_date"], "--"));
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["app_exp"], "--"));
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["imu_fw_version"], "--"));
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["imu_fw_date"], "--"));
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["monitor_version"], "--"));
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["monitor_date"], "--"));
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["vehicle_model"], "--"));
        }

        /// <summary>
        /// Routes TSIP packets to DecodeTSIPResponse while the page is visible; PageDisappearing
        /// passes null to stop delivery.
        /// </summary>
        public void PageAppearing()
        {
            APPacketParser.Instance.SetTSIPResponseDecoderDelegate(tsipResponseDelegate);
        }

        public void PageDisappearing()
        {
            APPacketParser.Instance.SetTSIPResponseDecoderDelegate(null);
        }

        /// <summary>
        /// The info-packet check and the config check run independently. An unrecognised name makes
        /// GetInfoString return empty, and the method returns without updating or logging.
        /// </summary>
        public void DecodeTSIPResponse(TSIPPacket packet)
        {
            string responseData = "";
            // First Parse the response code and at the end the data
            
            if (APDeviceInfoPacket.IsValidResponse(packet))
            {
                ParseInfoResponse(packet);
            }
            
            if (APConfigPacket.IsValidResponse(packet))
            {
                byte[] paramData = packet.ExtractResponseData();
                responseData=Encoding.UTF8.GetString(paramData, 0, paramData.Length);
            }

            // For example, "MonVerCVMajor:3" stores "3" in MonVersion[0] and targets the monitor
            // version row. Until "MonVerCVMinor" arrives, HasData fails and the row shows the raw
            // "3".
            if (!string.IsNullOrEmpty(responseData)&&responseData.Contains(":"))
            {
                String[] paramArray = responseData.Split(':');
                if (paramArray.Length == 2 && !string.IsNullOrEmpty(paramArray[0]) && !string.IsNullOrEmpty(paramArray[1]))
                {
                    paramArray[0] = GetInfoString(paramArray[0], paramArray[1]);
                    if (string.IsNullOrEmpty(paramArray[0]))
                        return;

                    UpdateInfoListItem(paramArray[0], paramArray[1]);

                    ServiceHelper.GetService<IFileLogger>().LogAndFlush("------ Decoded Data " + responseData);
                }
            }
        }


        /// <summary>
        /// Titles match case-insensitively, and every matching row is updated.
        /// </summary>
        private void UpdateInfoListItem(string name, string value)
        {
            foreach (InformationPageModel info in InfoList)
            {
                if (!string.IsNullOrEmpty(info.ParameterName) && info.ParameterName.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    SetInfoValue(info, value);
                }
            }
        }

        /// <summary>
        /// Values are read through the packet's own getters at fixed offsets; only the version,
        /// date, build type and week count feed the displayed rows.
        /// </summary>
        private void ParseInfoResponse(TSIPPacket? packet)
        {
            packet.ExtractResponseData();

            // The short at offset 4 is the version times 100: for example, 1234 becomes 12.34. The
            // invariant culture guarantees a dot separator in any locale, so the split yields
            // major "12" and minor "34".
            double appVersion = packet.GetShortInt(4) / 100.0;
            string[] versionArray = appVersion.ToString("F", CultureInfo.InvariantCulture).Split('.');
            if (2 == versionArray.Length)
            {
                AppVersion[0] = versionArray[0];
                AppVersion[1] = versionArray[1];
            }

            // The short at offset 6 plus 1900 gives the year; bytes 8, 9 and 11 give month, day
            // and build type.
            int appYearCode = packet.GetShortInt(6) + 1900;
            int appMonth = packet.GetByte(8);
            int appDay = packet.GetByte(9);
            int daysInMonthLast = packet.GetByte(10);
            int buildType = packet.GetByte(11);

            long expirationDoy_flo = packet.GetInt(12);
            long hourSinceStart_int = packet.GetInt(16);
            long expireTime_int = packet.GetInt(20);
            string serialNumber_buf = packet.ExtractString(24, 32, null);
            long serialNumberHash_int = packet.GetInt(32);
            long fpgaCtrlReg_int = packet.GetInt(36);
            long weeksSinceStart_int = packet.GetInt(40);

            long crc_int = packet.GetInt(44);
            long dacCounterMax_int = packet.GetInt(48);
            long fpgaSyncCountSPI_int = packet.GetInt(52);
            long fpgaSyncCountPulse_int = packet.GetInt(56);
            long fpgaDAC1_int = packet.GetInt(60);
            long fpgaDAC2_int = packet.GetInt(64);
            long dacBoot_flo = packet.GetInt(68);
            long dacUsrMin_flo = packet.GetInt(72);
            long dacUsrMax_flo = packet.GetInt(76);
            long turnsPerVolt_flo = packet.GetInt(80);
            long dvdVUCom_flo = packet.GetInt(84);
            // Integer division truncates toward zero. For example, with year 2020, month 3 and
            // weeksSinceStart 2120: (2120 - 40*52 - 12) / 4 = 7, minus 1 is 6, so the expiry month
            // is 9. With 2160 the result is 16; since 16 + 3 exceeds 12, the year becomes 2021 and
            // the month 7. Only one wrap is applied.
            int weekOfMonth = (int)((weeksSinceStart_int - (appYearCode - 1980) * WEEKS_IN_YEAR - appMonth * WEEKS_IN_MONTH) / WEEKS_IN_MONTH);
            weekOfMonth = weekOfMonth - 1;
            if (weekOfMonth + appMonth > 12)
            {
                appYearCode = appYearCode + 1;
                weekOfMonth = weekOfMonth - 12;
            }

            // Build type 0 is tagged "(R)" and has no expiry. Any other type is tagged "(T)" and
            // gets an expiry unless weeksSinceStart is zero or negative. The expiry reuses the app
            // day as its day.
            if (0 == buildType)
            {
                AppVersion[4] = "(R)";
                AppExpDate[0] = "NA";
                AppExpDate[1] = "NA";
                AppExpDate[2] = "NA";
            }
            else
            {
                AppVersion[4] = "(T)";
                if (weeksSinceStart_int <= 0)
                {
                    AppExpDate[0] = "NA";
                    AppExpDate[1] = "NA";
                    AppExpDate[2] = "NA";
                }
                else
                {
                    AppExpDate[0] = (weekOfMonth + appMonth).ToString();
                    AppExpDate[1] = appDay.ToString();
                    AppExpDate[2] = appYearCode.ToString();

                }
            }

            // An empty value makes SetInfoValue rebuild these rows from the arrays. If a part is
            // still missing, the row is set to empty text rather than left at "--".
            UpdateInfoListItem(ResourceLoader.Instance["app_version"],"");
            UpdateInfoListItem(ResourceLoader.Instance["app_exp"],"");

        }

        /// <summary>
        /// Each recognised name both stores its value in a part array and returns the title of the
        /// row it feeds, so several names share one row. "vms" also passes the unquoted model to
        /// the parser. HWType and OptionsSerialNum store nothing, and unknown names return empty.
        /// </summary>
        private string GetInfoString(string paramName, string value)
        {
            if (paramName.Equals("HWType"))
            {
                return ResourceLoader.Instance["controller_type"];
            }
            if (paramName.Equals("AppVerCVMonth"))
            {
                AppDate[0] = value;
                return ResourceLoader.Instance["app_date"];
            }
            else if (paramName.Equals("AppVerCVDay"))
            {
                AppDate[1] = value;
                return ResourceLoader.Instance["app_date"];
            }
            else if (paramName.Equals("AppVerCVYear"))
            {
                AppDate[2] = value;
                return ResourceLoader.Instance["app_date"];
            }
            else if (paramName.Equals("OptionsSerialNum"))
            {
                return ResourceLoader.Instance["serial_number"];
            }
            else if (paramName.Equals("vms"))
            {
                APPacketParser.Instance.SetVehicleModel(value.Replace("\"", ""));
                return ResourceLoader.Instance["vehicle_model"];
            }
            else if (paramName.Equals("AppVerBuildNumber"))
            {
                AppVersion[2] = value;
                return ResourceLoader.Instance["app_version"];
            }
            else if (paramName.Equals("AppVerBuildType"))
            {
                AppVersion[3] = value;
                return ResourceLoader.Instance["app_version"];
            }
            else if (paramName.Equals("MonVerCVMajor"))
            {
                MonVersion[0] = value;
                return ResourceLoader.Instance["monitor_version"];
            }
            else if (paramName.Equals("MonVerCVMinor"))
            {
                MonVersion[1] = value;
                return ResourceLoader.Instance["monitor_version"];
            }
            else if (paramName.Equals("MonVerCVMonth"))
            {
                MonDate[0] = value;
                return ResourceLoader.Instance["monitor_date"];
            }
            else if (paramName.Equals("MonVerCVDay"))
            {
                MonDate[1] = value;
                return ResourceLoader.Instance["monitor_date"];
            }
            else if (paramName.Equals("MonVerCVYear"))
            {
                MonDate[2] = value;
                return ResourceLoader.Instance["monitor_date"];
            }
            else if (paramName.Equals("ROHarpFWVerMajor"))
            {
                IMUVersion[0] = value;
                return ResourceLoader.Instance["imu_fw_version"];
            }
            else if (paramName.Equals("ROHarpFWVerMinor"))
            {
                IMUVersion[1] = value;
                return ResourceLoader.Instance["imu_fw_version"];
            }
            else if (paramName.Equals("ROHarpFWVerMonth"))
            {
                IMUDate[0] = value;
                return ResourceLoader.Instance["imu_fw_date"];
            }
            else if (paramName.Equals("ROHarpFWVerDay"))
            {
                IMUDate[1] = value;
                return ResourceLoader.Instance["imu_fw_date"];
            }
            else if (paramName.Equals("ROHarpFWVerYear"))
            {
                IMUDate[2] = value;
                return ResourceLoader.Instance["imu_fw_date"];
            }

            return "";
        }

        private void SetInfoValue(InformationPageModel info, string value)
        {
            // Spaces are stripped before comparing the code, so " 3" counts as "3".
            if (info.ParameterName.Equals(ResourceLoader.Instance["controller_type"]))
            {
                value = value.Replace(" ", "");
                if (value.Equals(DEMETER_HW_TYPE_SITO))
                {
                    value = "NavController III";
                }
                else if (value.Equals(DEMETER_HW_TYPE_SHIFTER))
                {
                    // Code "3" becomes "AG-482" when the connected device's name contains that
                    // text, otherwise "NAV-900".
                    if (ConnectedDevice.DeviceName.Contains("AG-482"))
                    {
                        value = "AG-482";
                    }
                    else
                    {
                        value = "NAV-900";
                    }
                }
                else if (value.Equals(DEMETER_HW_TYPE_NICKEL))
                {
                    value = "NAV-500";
                }
                else if (value.Equals(DEMETER_HW_TYPE_WHIPPET))
                {
                    value = "NAV-960";
                }
                else
                {
                    value = "NavController II";
                }
            }
            else if (info.ParameterName.Equals("Serial Number"))
            {
            }
            else if (info.ParameterName.Equals(ResourceLoader.Instance["app_version"]))
            {
                if (HasData(AppVersion))
                {
                    int appMinor = 0;
                    int appBuild = 0;
                    try
                    {
                        appMinor = Convert.ToInt32(AppVersion[1].Trim());
                        appBuild = Convert.ToInt32(AppVersion[2].Trim());
                    }
                    catch (Exception e)
                    {
                        ServiceHelper.GetService<IFileLogger>().LogAndFlush(" Error in Application version " + e.Message);

                    }

                    value = AppVersion[0] + "." + string.Format("{0:D2}", appMinor) + "." + string.Format("{0:D3}", appBuild) + "." + AppVersion[3].Trim() + " " + AppVersion[4];
                }
            }
            else if (info.ParameterName.Equals(ResourceLoader.Instance["app_exp"]))
            {
                if (HasData(AppExpDate))
                {
                    // Only the year slot is checked for "NA", since ParseInfoResponse fills all
                    // three slots together.
                    if (AppExpDate[2].Equals("NA", StringComparison.OrdinalIgnoreCase))
                    {
                        value = "N/A";
                    }
                    else
                    {
                        value = AppExpDate[0] + "/" + AppExpDate[1] + "/" + AppExpDate[2];
                        value = value.Replace(" ", "");
                    }

                }
            }
            else if (info.ParameterName.Equals(ResourceLoader.Instance["app_date"]))
            {
                if (HasData(AppDate))
                {
                    value = AppDate[0] + "/" + AppDate[1] + "/" + AppDate[2];
                    value = value.Replace(" ", "");
                }
            }
            else if (info.ParameterName.Equals(ResourceLoader.Instance["monitor_version"]))
            {
                if (HasData(MonVersion))
                {
                    int monMinor = 0;
                    try
                    {
                        monMinor = Convert.ToInt32(MonVersion[1].Trim());
                    }
                    catch (Exception e)
                    {
                        ServiceHelper.GetService<IFileLogger>().LogAndFlush(" Error in Monitor version " + e.Message);
                    }

                    // For example, parts "3" and "7" give "3.07"; a non-numeric minor is logged
                    // and shown as 00.
                    value = MonVersion[0] + "." + string.Format("{0:D2}", monMinor);
                }
            }
            else if (info.ParameterName.Equals(ResourceLoader.Instance["monitor_date"]))
            {
                if (HasData(MonDate))
                {

                    // A date of 0/0/0 means no monitor date and shows "N/A". Spaces are ignored in
                    // the check and removed from the joined date, so parts " 4", "15" and " 2021"
                    // give "4/15/2021".
                    if (MonDate[0].Replace(" ", "").Equals(("0")) && MonDate[1].Replace(" ", "").Equals(("0")) && MonDate[2].Replace(" ", "").Equals(("0")))
                    {
                        value = "N/A";
                    }
                    else
                    {
                        value = MonDate[0] + "/" + MonDate[1] + "/" + MonDate[2];
                        value = value.Replace(" ", "");
                    }
                }
            }
            else if (info.ParameterName.Equals(ResourceLoader.Instance["imu_fw_version"]))
            {
                if (HasData(IMUVersion))
                {
                    // Version 0.0 shows "N/A"; otherwise the minor is padded to two digits, as for
                    // the monitor version.
                    if (IMUVersion[0].Replace(" ", "").Equals(("0")) && IMUVersion[1].Replace(" ", "").Equals(("0")))
                    {
                        value = "N/A";

                    }
                    else
                    {
                        int imuMinor = 0;
                        try
                        {
                            imuMinor = Convert.ToInt32(IMUVersion[1].Trim());
                        }
                        catch (Exception e)
                        {
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(" Error in Min version " + e.Message);
                        }

                        value = IMUVersion[0] + "." + string.Format("{0:D2}", imuMinor);
                    }
                }
            }
            else if (info.ParameterName.Equals(ResourceLoader.Instance["imu_fw_date"]))
            {
                if (HasData(IMUDate))
                {

                    if (IMUDate[0].Replace(" ", "").Equals(("0")) && IMUDate[1].Replace(" ", "").Equals(("0"))
                        && IMUDate[2].Replace(" ", "").Equals(("0")))
                    {
                        value = "N/A";
                    }
                    else
                    {
                        value = IMUDate[0] + "/" + IMUDate[1] + "/" + IMUDate[2];
                        value = value.Replace(" ", "");
                    }
                }
            }

            // Quotes are stripped from every stored value, and InfoList change notification is
            // raised after each row update.
            info.Value = value.Replace("\"", "");
            OnPropertyChanged(nameof(InfoList));
        }

        /// <summary>
        /// True only when every slot is non-null and non-empty; an empty array counts as complete.
        /// </summary>
        private bool HasData(string[] parts)
        {
            foreach (string value in parts)
            {
                if (string.IsNullOrEmpty(value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Supplies the device whose name SetInfoValue checks for "AG-482" when the controller type
        /// code is "3".
        /// </summary>
        public void setConnectedDevice(DeviceModel connectedDevice)
        {
            ConnectedDevice = connectedDevice;
        }
    }
}
