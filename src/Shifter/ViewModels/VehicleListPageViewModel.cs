/*
 * Backs the vehicle list page: it loads stored vehicles into VehicleList, tracks which one is
 * chosen, and pushes that vehicle's profile and measurements out through the APPacketParser and
 * VDBUploadPacketParser singletons. UpdateVehicleList or the view assigns SelectedVehicle, whose
 * setter marks that vehicle selected in memory. SetAutopilotProfile converts the selected
 * vehicle's autopilot profile to VDB file text and starts the upload. SelectVehicle is reachable
 * only through the delegate handed to the upload parser in PageAppearing; it persists the
 * selection flags and, on success, sends the TAP values from SetTaps.
 */
using ShifterApp.Helpers;
using ShifterApp.Translation;
using Shifter.Parser;
using Shifter.Database.Model;
using Shifter.Util;
using Shifter.Tsip;
using Shifter.Models;
using System.Collections.ObjectModel;
using Shifter.DependencyInterface;

namespace Shifter.ViewModels
{
    internal class VehicleListPageViewModel : TBBasePageViewModel
    {
        public ObservableCollection<Vehicle> VehicleList { get; set; }
        /// <summary>
        /// Every assignment, including null or the same vehicle, raises the change notification
        /// first and then runs OnListItemClicked, which ignores null.
        /// </summary>
        public Vehicle SelectedVehicle
        {
            get
            {
                return _SelectedVehicle;
            }
            set
            {
                _SelectedVehicle = value;
                OnPropertyChanged("SelectedVehicle");
                OnListItemClicked();
            }
        }

        public VehicleType? Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Becomes true once a vehicle is picked or an upload result reports success;
        /// UpdateVehicleList also uses it as its 'already found' flag.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public VehicleListPageViewModel()
        {
            IsBusy = false;
            IsEnabled = false;
            selectVehicleDelegate = new SelectVehicleDelegate(SelectVehicle);
            tsipResponseDelegate = new TSIPResponseDelegate(DecodeTSIPResponse);
                VehicleList = new ObservableCollection<Vehicle>();
        }

        /// <summary>
        /// Guard against re-entry: set in OnListItemClicked and cleared at the end of
        /// ListItemClicked.
        /// </summary>
        private bool IsBusy;
        private bool _IsEnabled;
        private Vehicle _SelectedVehicle;
        private VehicleType? _Type;
        private SelectVehicleDelegate selectVehicleDelegate;
        private TSIPResponseDelegate tsipResponseDelegate;

        private void DecodeTSIPResponse(TSIPPacket packet)
        {
        }

        /// <summary>
        /// Requires a non-null SelectedVehicle. Sends nine TAP settings, each value turned into
        /// '.'-decimal text and prefixed with one or two spaces exactly as written; the alx value
        /// comes from GetAntennaReferencePoint.
        /// </summary>
        public void SetTaps()
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Set TAP parameters to shifter");
            APPacketParser.Instance.APSetTap("vbl:", " " + ConvertToEnglish(SelectedVehicle.Wheelbase));
            APPacketParser.Instance.APSetTap("vwi:", " " + ConvertToEnglish(SelectedVehicle.PhysicalWidth));
            APPacketParser.Instance.APSetTap("trw:", " " + ConvertToEnglish(SelectedVehicle.TrackSpacing));
            APPacketParser.Instance.APSetTap("alx:", " " + ConvertToEnglish(GetAntennaReferencePoint()));
            APPacketParser.Instance.APSetTap("aly:", "  " + ConvertToEnglish(SelectedVehicle.AntennaLeftRightOffset));
            // Antenna height is sent with its sign forced to non-positive: both 2.5 and -2.5 are
            // sent as -2.5.
            APPacketParser.Instance.APSetTap("alz:", "  " + ConvertToEnglish((Math.Abs(SelectedVehicle.AntennaHeight) * (-1))));
            APPacketParser.Instance.APSetTap("iay:", "  " + ConvertToEnglish(SelectedVehicle.PrimaryIMUYaw));
            APPacketParser.Instance.APSetTap("iap:", " " + ConvertToEnglish(SelectedVehicle.PrimaryIMUPitch));
            APPacketParser.Instance.APSetTap("iar:", " " + ConvertToEnglish(SelectedVehicle.PrimaryIMURoll));
        }

        public string ConvertToEnglish(double value)
        {
            // Invariant-culture formatting gives a '.' decimal mark and no group separators
            // whatever the device locale: 1234.5 yields '1234.5' even where the local form is
            // '1234,5'.
            string convertedString = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Equals(","))
            {
                convertedString = convertedString.Replace(".", "");
                convertedString = convertedString.Replace(",", ".");
            }
            else
            {
                convertedString = convertedString.Replace(",", "");
            }
            return convertedString;
        }

        public void SetAutopilotProfile()
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Select Autopilot profile and upload VDB");
            Persistables autopilotProfile = Vehicle.GetAutopilotProfile(SelectedVehicle.ModelId);
            int ProfileId = SelectedVehicle.userAutopilotId;
            string data;
            string csvContent;
            // A userAutopilotId of -1 means no user copy exists yet. The model's default profile
            // is copied, and the copy's Id is written back and persisted, so the next call takes
            // the else branch and reuses that copy instead of copying again.
            if (ProfileId == -1)
            {
                UserAutopilotProfile? userAutopilotProfile = UserAutopilotProfile.CopyToUserAutopilotProfile(autopilotProfile.autopilotProfileId);
                data = userAutopilotProfile.data;
                SelectedVehicle.userAutopilotId = userAutopilotProfile.Id;
                SelectedVehicle.UpdateVehicle();
                ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Autopilot profile Id " + userAutopilotProfile.Id);
            }
            else
            {
                data = UserAutopilotProfile.GetUserAutopilotProfile(ProfileId);
            }
            csvContent = ConvertionUtil.ConvertVdbFromColumnDataToVdbFileFormat(data);
            ShowProgress(ResourceLoader.Instance["selecting_a_vehicle"], false);
            VDBUploadPacketParser.Instance.APUploadVdbFile(csvContent, true);
        }

        /// <summary>
        /// Picks which measured distance is sent as the alx TAP, using the reference point for the
        /// vehicle's model type and subtype. For example, REAR_AXLE returns RearAxleToAntenna; a
        /// null or any other reference point leaves the result at 0.
        /// </summary>
        public float GetAntennaReferencePoint()
        {
            float value = 0;
            AntennaReferencePoint? referencePoint = VehicleUtil.GetAntennaReferencePoint(Vehicle.GetVehicleModel(SelectedVehicle.ModelId).Type, SelectedVehicle.GetVehicleSubTypeId());
            switch (referencePoint)
            {
                case AntennaReferencePoint.FRONT_AXLE:
                    value = SelectedVehicle.FrontAxleToAntenna;
                    break;
                case AntennaReferencePoint.CENTER_OF_ROTATION:
                    value = SelectedVehicle.CenterOfRotation;
                    break;
                case AntennaReferencePoint.REAR_AXLE:
                    value = SelectedVehicle.RearAxleToAntenna;
                    break;
                default:
                    break;
            }

            return value;
        }

        private delegate void SelectVehicleDelegate(bool isSelected);

        /// <summary>
        /// Clears IsSelected on every stored vehicle and persists each one, then writes
        /// SelectedVehicle's flag last, so the loop cannot overwrite it. On success it also sends
        /// the TAPs and enables the page.
        /// </summary>
        private void SelectVehicle(bool isSelected)
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "After VDB Uploaded result " + isSelected.ToString());
            foreach (Vehicle vehicle in Vehicle.GetVehicles())
            {
                vehicle.IsSelected = false;
                vehicle.UpdateVehicle();
            }
            SelectedVehicle.IsSelected = isSelected;
            SelectedVehicle.UpdateVehicle();
            if (isSelected)
            {
                SetTaps();
                IsEnabled = true;
            }
            else
            {
                IsEnabled = false;
            }
        }

        /// <summary>
        /// SelectVehicle has no other caller in this class, so without this registration a
        /// selection is never persisted or followed by SetTaps.
        /// </summary>
        public void PageAppearing()
        {
            VDBUploadPacketParser.Instance.SetSelectVehicleDelegate(selectVehicleDelegate);
            VDBUploadPacketParser.Instance.SetProgressDelegate(progressDelegate);
        }

        public void PageDisappearing()
        {
            VDBUploadPacketParser.Instance.SetSelectVehicleDelegate(null);
            VDBUploadPacketParser.Instance.SetProgressDelegate(null);
        }

        public bool IsVehicleListNonEmpty()
        {
            return VehicleList.Count > 0 ? true : false;
        }

        /// <summary>
        /// Rebuilds the list from storage. IsEnabled is reset first and then acts as a found flag:
        /// the first stored vehicle with IsSelected becomes SelectedVehicle, and later selected
        /// ones are skipped.
        /// </summary>
        public void UpdateVehicleList()
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Update the vehicle list ");
            VehicleList.Clear();
            IsEnabled = false;
            foreach (Vehicle vehicle in Vehicle.GetVehicles())
            {
                VehicleList.Add(vehicle);
                VehicleModel model = Vehicle.GetVehicleModel(vehicle.ModelId);
                if (model != null)
                {
                    // Type ends up as the model type of the last listed vehicle with a model, not
                    // necessarily the selected one.
                    Type = model.Type;
                }
                if (IsEnabled == false && vehicle.IsSelected)
                {
                    SelectedVehicle = vehicle;
                    IsEnabled = true;
                }
            }
            OnPropertyChanged("VehicleList");
        }

        private void OnListItemClicked()
        {
            if (SelectedVehicle == null || IsBusy)
            {
                return;
            }
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle list item has tapped ModelID : " + SelectedVehicle.ModelId);
            IsEnabled = true;
            IsBusy = true;
            ListItemClicked();
        }

        /// <summary>
        /// Changes only the in-memory flags of the listed vehicles; persisting them happens in
        /// SelectVehicle.
        /// </summary>
        private void ListItemClicked()
        {
            foreach (Vehicle vehicle in VehicleList)
            {
                vehicle.IsSelected = false;
            }
            SelectedVehicle.IsSelected = true;
            IsBusy = false;
        }

        private delegate void TSIPResponseDelegate(TSIPPacket packet);

        /// <summary>
        /// Prefixed to log messages with no separator, giving, for example,
        /// 'VehicleListPageViewModelUpdate the vehicle list '.
        /// </summary>
        public static string TAG = "VehicleListPageViewModel";
    }
}
