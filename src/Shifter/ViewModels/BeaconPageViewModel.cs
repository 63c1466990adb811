/*
 * Backs a beacon details page. It keeps a bindable list of parameter name and value rows, plus
 * header fields for model, serial number and firmware. BeaconInfoListChanged takes a dictionary of
 * raw parameter keys and maps each key to a localized label through GetDisplayParamName. It
 * replaces any row with the same label, fills the header from the firmware, beacon ID and MAC
 * keys, and then rebuilds the list sorted by label. PageAppearing and PageDisappearing attach the
 * shared progress delegate to the IBeaconHelper service and detach it again.
 */
using Microsoft.Maui.Controls;
using ShifterApp.Translation;
using Shifter.DependencyInterface;
using Shifter.Models;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Shifter.ViewModels
{
    public class BeaconPageViewModel : TBBasePageViewModel
    {
        private DeviceModel _BeaconModel;
        private string _HardwareModel;
        private string _DeviceSerialNumber;
        private string _FWVersion;
        private string _SelectedAdvInterval;

        public ObservableCollection<InformationPageModel> BeaconInfoList { get; set; }
        /// <summary>
        /// The header starts with placeholders: "N/A" firmware, "SN : N/A", and the localized
        /// beacon label as the model.
        /// </summary>
        public BeaconPageViewModel()
        {
            BeaconInfoList = new ObservableCollection<InformationPageModel>();
            FWVersion = "N/A";
            DeviceSerialNumber = "SN : N/A";
            HardwareModel = ResourceLoader.Instance["beacon"];
        }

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

        public DeviceModel BeaconModel
        {
            get
            {
                return _BeaconModel;
            }
            set
            {
                _BeaconModel = value;
                OnPropertyChanged("BeaconModel");
            }
        }
        /// <summary>
        /// A notification is raised only when the value actually changes, so assigning the same
        /// interval again does not refresh bindings.
        /// </summary>
        public string SelectedAdvInterval
        {
            get
            {
                return _SelectedAdvInterval;
            }
            set
            {
                if(_SelectedAdvInterval != value)
                {
                    _SelectedAdvInterval = value;
                    OnPropertyChanged("SelectedAdvInterval");
                }
            }
        }

        public void SetBeaconModel(DeviceModel beaconModel)
        {
            BeaconModel = beaconModel;
        }
        public DeviceModel GetBeaconModel()
        {
            return BeaconModel;
        }
        /// <summary>
        /// Keys are matched exactly and case-sensitively. For example, {"mac":"AA:BB"} adds a row
        /// labelled by User_Mac_Address and sets HardwareModel to the beacon label followed by "
        /// AA:BB". A null dictionary throws when Keys is read. An empty dictionary still re-sorts
        /// the list and raises the notification.
        /// </summary>
        public void BeaconInfoListChanged(IDictionary<string, string> beaconInfo) 
        {
           
                foreach (string param in beaconInfo.Keys)
                {
                    UpdateInfoListItem(GetDisplayParamName(param), beaconInfo[param]);
                if (param.Equals("fwversion"))
                    {
                        FWVersion = beaconInfo[param];
                   }
                    if (param.Equals("beaconId"))
                    {
                        DeviceSerialNumber = "SN : "+beaconInfo[param];
                    }
                  
                    if (param.Equals("mac"))
                    {
                        HardwareModel = ResourceLoader.Instance["beacon"] + " " + beaconInfo[param];
                    }
                }
            // A new sorted collection replaces the old one instead of being sorted in place.
            // Bindings still point at the old instance, which is why the explicit notification is
            // needed. Rows are ordered by their localized label, not by raw key.
            BeaconInfoList = new ObservableCollection<InformationPageModel>(BeaconInfoList.OrderBy(beacon => beacon.ParameterName).ToList());
            OnPropertyChanged("BeaconInfoList");
           
        }
        /// <summary>
        /// A row with the same label, compared case-insensitively, is removed, and a new row is
        /// appended. Rows with a null or empty label never match. If several rows match, only the
        /// last one found is removed.
        /// </summary>
        private void UpdateInfoListItem(string name, string value)
        {
            InformationPageModel tobeRemoved = null;
            foreach (InformationPageModel info in BeaconInfoList)
            {
                if (!string.IsNullOrEmpty(info.ParameterName) && info.ParameterName.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    tobeRemoved = info;
                }
            }
            // Removal happens after the loop because removing from the collection while
            // enumerating it with foreach would throw InvalidOperationException.
            if (tobeRemoved != null)
            {
                BeaconInfoList.Remove(tobeRemoved);
            }
            BeaconInfoList.Add(new InformationPageModel(name, value));
        }
        /// <summary>
        /// Maps a raw key to a localized label by exact, case-sensitive comparison. Unknown keys
        /// come back unchanged, so a key such as "foo" appears in the list as "foo".
        /// </summary>
        private string GetDisplayParamName(string paramName)
        {
            if (paramName.Equals("fwversion"))
            {
                return ResourceLoader.Instance["User_Firmware_Version"];
            }
            if (paramName.Equals("powermode"))
            {
                return ResourceLoader.Instance["User_Powermode"];
            }
            if (paramName.Equals("activeslots"))
            {
                return ResourceLoader.Instance["User_Activie_Slots"];
            }
            if (paramName.Equals("hwversion"))
            {
                return ResourceLoader.Instance["User_Hardware_version"];
            }
            if (paramName.Equals("beaconId"))
            {
                return ResourceLoader.Instance["User_Beacon_Id"];
            }
            if (paramName.Equals("accminmaxinterval"))
            {
                return ResourceLoader.Instance["User_ACC_Satistics_Min_Max_Interval"];
            }
            if (paramName.Equals("advinterval"))
            {
                return ResourceLoader.Instance["User_Adv_Interval"];
            }
            if (paramName.Equals("mac"))
            {
                return ResourceLoader.Instance["User_Mac_Address"];
            }
            if (paramName.Equals("currenteidrotation"))
            {
                return ResourceLoader.Instance["User_Current_Id_Rotation"];
            }
            if (paramName.Equals("labelId"))
            {
                return ResourceLoader.Instance["User_label_Id"];
            }
            if (paramName.Equals("temperature"))
            {
                return ResourceLoader.Instance["User_Temperature"];
            }
            if (paramName.Equals("alias"))
            {
                return ResourceLoader.Instance["User_Alias"];
            }
            if (paramName.Equals("uid"))
            {
                return ResourceLoader.Instance["User_UId"];
            }
            if (paramName.Equals("accOdr"))
            {
                return ResourceLoader.Instance["User_ACC_ODR"];
            }
            if (paramName.Equals("accrmsinterval"))
            {
                return ResourceLoader.Instance["User_ACC_Satistics_RMS_Interval"];
            }
            if (paramName.Equals("accFs"))
            {
                return ResourceLoader.Instance["User_ACC_FS"];
            }
            if (paramName.Equals("activityDebounce"))
            {
                return ResourceLoader.Instance["User_Activity_Debounce"];
            }
            if (paramName.Equals("activityKeepActive"))
            {
                return ResourceLoader.Instance["User_Activity_KeepActive"];
            }
            if (paramName.Equals("activityThs"))
            {
                return ResourceLoader.Instance["User_Activity_Threshold"];
            }
            if (paramName.Equals("advCount"))
            {
                return ResourceLoader.Instance["User_Adv_Count"];
            }
            if (paramName.Equals("batteryVoltage"))
            {
                return ResourceLoader.Instance["User_Battery_Voltage"];
            }
            if (paramName.Equals("rssi"))
            {
                return ResourceLoader.Instance["User_rssi"];
            }
            if (paramName.Equals("packetcount"))
            {
                return ResourceLoader.Instance["User_Packet_Count"];
            }
            if (paramName.Equals("eidcounter"))
            {
                return ResourceLoader.Instance["User_Eid_Counter"];
            }
            if (paramName.Equals("secondCount"))
            {
                return ResourceLoader.Instance["User_secondCount"];
            }
            if (paramName.Equals("accelerometerhw"))
            {
                return ResourceLoader.Instance["User_accelerometerhw"];
            }
            if (paramName.Equals("txpower"))
            {
                return ResourceLoader.Instance["User_txpower"];
            }
            if (paramName.Equals("uptime"))
            {
                return ResourceLoader.Instance["User_Uptime"];
            }
            if (paramName.Equals("url"))
            {
                return ResourceLoader.Instance["User_URL"];
            }
            return paramName;


        }
        /// <summary>
        /// Fills the header from the device only while HardwareModel is null or empty. A null
        /// device changes nothing.
        /// </summary>
        public void SetDeviceInfo(DeviceModel connectedDevice)
        {
            if (connectedDevice != null && string.IsNullOrEmpty(HardwareModel))
            {
                HardwareModel = connectedDevice.DeviceName;
                DeviceSerialNumber = "SN : " + connectedDevice.SerialNumber;
                FWVersion = "SN : " + connectedDevice.SerialNumber;
            
            }
        }

        /// <summary>
        /// The IBeaconHelper is resolved through DependencyService on every call. It reports
        /// progress to this page until PageDisappearing sets the delegate back to null.
        /// </summary>
        public void PageAppearing()
        {
            DependencyService.Get<IBeaconHelper>().SetProgressDelegate(progressDelegate);
            
        }
        public void PageDisappearing()
        {
            DependencyService.Get<IBeaconHelper>().SetProgressDelegate(null);
        }
    }
   
}
