/*
 * Drives a device details screen that shows the connected controller's model, serial number and
 * firmware version, plus a list of actions: licenses, AgRemote and autopilot, with vehicle and
 * firmware update on Android only. SetDeviceInfo seeds the header from a DeviceModel.
 * PageAppearing hooks DecodeTSIPResponse into the shared APPacketParser, so later TSIP replies can
 * replace those values. Product and manufacturing packets refine HardwareModel, DeviceSerialNumber
 * and HardwareInfo, and a version packet sets FWVersion. An autopilot config reply enables the
 * autopilot-dependent actions and feeds one "name:value" pair into InfoList, and PageDisappearing
 * detaches the decoder again.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using Microsoft.Maui.Devices;
using ShifterApp.Helpers;
using ShifterApp.Translation;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Parser;
using Shifter.Tsip;
using Shifter.Util;

namespace Shifter.ViewModels
{
    class DeviceDetailsPageViewModel : TBBasePageViewModel
    {
        private string? _HardwareModel;

        /// <summary>
        /// Hardware type codes as they arrive in the HWType config value; SetInfoValue compares
        /// against them after stripping spaces, and any other code falls through to "NavController
        /// II".
        /// </summary>
        private const String DEMETER_HW_TYPE_SITO = "2";
        private const String DEMETER_HW_TYPE_SHIFTER = "3";
        private const String DEMETER_HW_TYPE_NICKEL = "4";
        private const String DEMETER_HW_TYPE_WHIPPET = "5";

        private string? _DeviceSerialNumber;

        private string? _FWVersion;

        public ObservableCollection<InformationPageModel> InfoList { get; set; }

        public ObservableCollection<DeviceDetailActionModel> ActionList { get; set; }

        public DeviceDetailActionModel SelectedMenu { get; set; }

        public HardwareInfo HardwareInfo { get; set; }
        /// <summary>
        /// Each of these bound properties raises change notification under its own name, so the
        /// label refreshes even when the value is assigned from the TSIP decode path.
        /// </summary>
        public string HardwareModel
        {
            get => _HardwareModel;
            set
            {
                _HardwareModel = value;
                OnPropertyChanged(nameof(HardwareModel));
            }
        }

        public string DeviceSerialNumber
        {
            get => _DeviceSerialNumber;
            set
            {
                _DeviceSerialNumber = value;
                OnPropertyChanged(nameof(DeviceSerialNumber));
            }
        }

        public string FWVersion
        {
            get => _FWVersion;
            set
            {
                _FWVersion = value;
                OnPropertyChanged(nameof(FWVersion));
            }
        }

        /// <summary>
        /// Set by SetDeviceInfo and may be null; SetInfoValue checks it before reading DeviceName.
        /// </summary>
        DeviceModel connectedDevice;
        /// <summary>
        /// Kept in a field so PageAppearing hands the same delegate instance to the parser on every
        /// call.
        /// </summary>
        TSIPResponseDelegate tsipResponseDelegate;
        /// <summary>
        /// UpdateAction and VehicleAction are created only on Android; on other platforms they stay
        /// null, so every use of them is guarded by the same platform check.
        /// </summary>
        DeviceDetailActionModel LicenseAction, UpdateAction, AgRemoteAction, AutoPilotAction, VehicleAction;

        /// <summary>
        /// Action ids run 1 to 5 in creation order, but the list is filled licenses, AgRemote,
        /// autopilot, then vehicle; the firmware update action is appended later by SetDeviceInfo,
        /// so it ends up last.
        /// </summary>
        public DeviceDetailsPageViewModel()
        {
            ShowSnackBar(ResourceLoader.Instance["connected_to_device"]);

            LicenseAction = new DeviceDetailActionModel(1, TabsFontIconSymbols.License, ResourceLoader.Instance["licenses"], true);
            AgRemoteAction = new DeviceDetailActionModel(3, TabsFontIconSymbols.Configuration, ResourceLoader.Instance["agremote"], true);
            AutoPilotAction = new DeviceDetailActionModel(4, TabsFontIconSymbols.AutoPilot, ResourceLoader.Instance["autopilot"], false);

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                UpdateAction = new DeviceDetailActionModel(2, TabsFontIconSymbols.UpdateFirmware, ResourceLoader.Instance["update_firmware"], true);
                VehicleAction = new DeviceDetailActionModel(5, TabsFontIconSymbols.Vehicle, ResourceLoader.Instance["vehicle"], false);
            }

            InfoList = new ObservableCollection<InformationPageModel>();
            tsipResponseDelegate = new TSIPResponseDelegate(DecodeTSIPResponse);
            // Both rows show "--" until a config reply supplies a value; their titles are the same
            // localized strings that GetInfoString returns, which is how UpdateInfoListItem finds
            // them.
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["controller_type"], "--"));
            InfoList.Add(new InformationPageModel(ResourceLoader.Instance["serial_number"], "--"));

            ActionList = new ObservableCollection<DeviceDetailActionModel>();
            ActionList.Add(LicenseAction);
            ActionList.Add(AgRemoteAction);
            ActionList.Add(AutoPilotAction);

            if (DeviceInfo.Platform == DevicePlatform.Android)
                ActionList.Add(VehicleAction);

            HardwareInfo = new HardwareInfo();
        }

        /// <summary>
        /// Can be called repeatedly: the name and serial are copied from the DeviceModel only while
        /// HardwareModel is still empty, so a model already decoded from a packet or set by an
        /// earlier call is kept.
        /// </summary>
        public void SetDeviceInfo(DeviceModel connectedDevice)
        {
            this.connectedDevice = connectedDevice;
            if ((null != connectedDevice) && string.IsNullOrEmpty(HardwareModel))
            {
                HardwareModel = connectedDevice.DeviceName;
                DeviceSerialNumber = "SN : " + connectedDevice.SerialNumber;
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Firmware update is offered only for Bluetooth connections, and the Contains
                // check stops a second call from adding it twice.
                if ((null != connectedDevice) && DeviceType.BLUETOOTH_DEVICE == connectedDevice.DeviceType && !ActionList.Contains(UpdateAction))
                    ActionList.Add(UpdateAction);
            }
        }

        /// <summary>
        /// The vehicle action follows the same flag only on Android, the only platform where it is
        /// created.
        /// </summary>
        public void SetAPAvailable(Boolean isEnabled)
        {
            AutoPilotAction.IsEnabled = isEnabled;
            
            if (DeviceInfo.Platform == DevicePlatform.Android)
                VehicleAction.IsEnabled = isEnabled;
        }

        delegate void TSIPResponseDelegate(TSIPPacket packet);

        /// <summary>
        /// Routes TSIP packets from the shared parser to DecodeTSIPResponse while the page is
        /// visible; PageDisappearing passes null to the same setter to stop delivery.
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
        /// Reflects whatever SetAPAvailable or the last autopilot config reply set.
        /// </summary>
        public bool IsAPAvailable()
        {
            return AutoPilotAction.IsEnabled;
        }

        /// <summary>
        /// Maps a raw parameter name to the row title used in InfoList; the value argument is not
        /// read. Any other name returns an empty string, which makes DecodeTSIPResponse drop the
        /// pair.
        /// </summary>
        private string GetInfoString(string paramName, string value)
        {
            if (paramName.Equals("HWType"))
            {
                return ResourceLoader.Instance["controller_type"];
            }
            if (paramName.Equals("OptionsSerialNum"))
            {
                return ResourceLoader.Instance["serial_number"];
            }

            return "";
        }

        /// <summary>
        /// Titles match case-insensitively, and every matching row receives the value, not just the
        /// first.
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
        /// Row titles come from ResourceLoader, so the "ControllerType" and "Serial Number" checks
        /// match only when the localized title has exactly that text. The value is stored in the row
        /// either way.
        /// </summary>
        private void SetInfoValue(InformationPageModel info, string value)
        {
            if (info.ParameterName.Equals("ControllerType"))
            {
                value = value.Replace(" ", "");
                if (value.Equals(DEMETER_HW_TYPE_SITO))
                {
                    value = "NavController III";
                    HardwareModel = value;
                }
                else if (value.Equals(DEMETER_HW_TYPE_SHIFTER))
                {
                    value = "NAV-900";
                    // Code "3" shows as NAV-900 unless the connected device's name contains
                    // "AG-482", in which case that name is shown instead.
                    if ((null != connectedDevice) && connectedDevice.DeviceName.Contains("AG-482"))
                    {
                        value = "AG-482";
                    }

                    HardwareModel = value;
                }
                else if (value.Equals(DEMETER_HW_TYPE_NICKEL))
                {
                    value = "NAV-500";
                    HardwareModel = value;
                }
                else if (value.Equals(DEMETER_HW_TYPE_WHIPPET))
                {
                    value = "NAV-960";
                    HardwareModel = value;
                }
                else
                {
                    value = "NavController II";
                    HardwareModel = value;
                }
            }
            else if (info.ParameterName.Equals("Serial Number"))
            {
                DeviceSerialNumber = "SN : " + value.Replace("\"", "");
            }

            // Quotes are stripped from every stored value, so a value sent with surrounding quotes
            // displays without them.
            info.Value = value.Replace("\"", "");
        }

        /// <summary>
        /// The product and manufacturing checks exclude each other, but the version and config
        /// checks run independently of them. Only a config reply fills paramString, so the
        /// name:value step at the end does nothing for other packet types.
        /// </summary>
        public void DecodeTSIPResponse(TSIPPacket packet)
        {
            String paramString = "";
            byte[] tsipData;

            if (ProductInfoPacket.IsValidResponse(packet))
            {
                tsipData = packet.DataBuffer.ToArray();
                byte[] productNameArr = new byte[18];

                // The name is taken only when the payload has exactly the expected size. Any other
                // length leaves HardwareModel unchanged. The fixed 18-byte field is decoded as
                // UTF-8 and its NUL padding removed, so a field that is all padding yields an
                // empty string and is ignored.
                if (ProductInfoPacket.RESPONSE_SIZE == tsipData.Length)
                {
                    Array.ConstrainedCopy(tsipData, ProductInfoPacket.RESPONSE_PRODUCT_NAME_IDX, productNameArr, 0, productNameArr.Length);
                    String productName = Encoding.UTF8.GetString(productNameArr, 0, productNameArr.Length);
                    productName = productName.Replace("\0", "");
                    if (!string.IsNullOrEmpty(productName))
                    {
                        HardwareModel = productName;
                    }
                }
            }
            else if (ManufacturingInfoPacket.IsValidResponse(packet))
            {
                tsipData = packet.DataBuffer.ToArray();
                byte[] serialNumArr = new byte[16];
                // Same size gate as above: a payload of any other length changes neither the
                // serial number nor HardwareInfo.
                if (ManufacturingInfoPacket.RESPONSE_SIZE == tsipData.Length)
                {
                    Array.ConstrainedCopy(tsipData, ManufacturingInfoPacket.RESPONSE_SERIAL_NUMBER_IDX, serialNumArr, 0, serialNumArr.Length);
                    String serialNumber = Encoding.UTF8.GetString(serialNumArr, 0, serialNumArr.Length);
                    serialNumber = serialNumber.Replace("\0", "");
                    if (!string.IsNullOrEmpty(serialNumber))
                    {
                        DeviceSerialNumber = "SN : " + serialNumber;
                    }

                    HardwareInfo.MajorVersion = packet.GetByte(ManufacturingInfoPacket.RESPONSE_VERSION_MAJOR_IDX);
                    HardwareInfo.MinorVersion = packet.GetByte(ManufacturingInfoPacket.RESPONSE_VERSION_MINOR_IDX);
                    HardwareInfo.VersionBuild = packet.GetShort(ManufacturingInfoPacket.RESPONSE_VERSION_BUILD_IDX);
                    HardwareInfo.VersionType = packet.GetByte(ManufacturingInfoPacket.RESPONSE_VERSION_TYPE_IDX);
                    HardwareInfo.VersionName = String.Format("{0:D1}", HardwareInfo.MajorVersion) + "." +
                        String.Format("{0:D3}", HardwareInfo.MinorVersion) + "." +
                        String.Format("{0:D3}", HardwareInfo.VersionBuild) + "." +
                        String.Format("{0:D1}", HardwareInfo.VersionType);
                }
            }

            if (ShifterVersionInfoPacket.IsValidResponse(packet))
            {
                TSIPVersionResponse versionResponse = new TSIPVersionResponse();
                // Bytes 1 to 10 hold the nav and signal versions and dates, and masking with 0xFF
                // keeps each in 0 to 255. Only the nav major and minor reach the screen; for
                // example, 4 and 12 give "V.4.12".
                versionResponse.SetNav_Major_Version(packet.GetByte(1) & 0xFF);
                versionResponse.SetNav_Minor_Version(packet.GetByte(2) & 0xFF);
                versionResponse.SetNav_Month(packet.GetByte(3) & 0xFF);
                versionResponse.SetNav_Day(packet.GetByte(4) & 0xFF);
                versionResponse.SetNav_Year(packet.GetByte(5) & 0xFF);

                versionResponse.SetSig_Major_Version(packet.GetByte(6) & 0xFF);
                versionResponse.SetSig_Minor_Version(packet.GetByte(7) & 0xFF);
                versionResponse.SetSig_Month(packet.GetByte(8) & 0xFF);
                versionResponse.SetSig_Day(packet.GetByte(9) & 0xFF);
                versionResponse.SetSig_Year(packet.GetByte(10) & 0xFF);

                FWVersion = "V." + versionResponse.GetNav_Major_Version().ToString() + "." + versionResponse.GetNav_Minor_Version().ToString();
            }

            if (APConfigPacket.IsValidResponse(packet))
            {
                // Any valid config reply dismisses the progress indicator and enables the
                // autopilot actions before its payload text is read.
                DismissProgress();
                AutoPilotAction.IsEnabled = true;
                if (DeviceInfo.Platform == DevicePlatform.Android)
                    VehicleAction.IsEnabled = true;
                tsipData = packet.ExtractResponseData();
                paramString = Encoding.UTF8.GetString(tsipData, 0, tsipData.Length);
            }

            if (!string.IsNullOrEmpty(paramString) && paramString.Contains(":"))
            {
                String[] paramArray = paramString.Split(':');
                // Needs exactly one colon with text on both sides, so "a:b:c" or "HWType:" is
                // skipped.
                if (paramArray.Length == 2 && !string.IsNullOrEmpty(paramArray[0]) && !string.IsNullOrEmpty(paramArray[1]))
                {
                    paramArray[0] = GetInfoString(paramArray[0], paramArray[1]);
                    if (string.IsNullOrEmpty(paramArray[0]))
                        return;

                    // Logging happens only after a recognised name has been applied to the list.
                    UpdateInfoListItem(paramArray[0], paramArray[1]);

                    ServiceHelper.GetService<IFileLogger>().LogAndFlush("------ Decoded Data " + paramString);
                }
            }
        }
    }
}
