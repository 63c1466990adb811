/*
 * Runs a five-step vehicle creation wizard whose current step, held in CurrentPage, moves through
 * VEHICLE_TYPE, GUIDANCE, ANTENNA, MEASUREMENTS and SUMMARY as the Next and Back handlers switch
 * which layout is visible. Tap handlers ask for each value through ShowEntryPopup and write the
 * result into viewModel.NewVehicle. ShowEntryPopup and PopupClosed pass each answer through the
 * shared EntryPopupTaskCompletion field. Choosing an autopilot platform resolves the model id and
 * loads the profile data into vdbDataContent. LoadVehicleMeasurements then prefills measurements
 * from that data, and SetWarnings flags a missing width or wheelbase. The select-vehicle delegate
 * is registered with VDBUploadPacketParser when the page comes to the top and cleared when it
 * disappears.
 */
using Shifter.ViewModels;
using Shifter.Database.Model;
using Shifter.Parser;
using Shifter.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Shifter.Controls;
using static ShifterApp.Translation.ResourceLoader;
using static Shifter.Util.VehicleUtil;
using Shifter.DependencyInterface;
using ShifterApp.Helpers;
using static Shifter.Util.ConvertionUtil;
using Microsoft.Maui.Controls;

namespace Shifter.Views;

public partial class VehicleCreationPage : TBBasePage
{
    /// <summary>
    /// Besides cancel, the sheet offers only "Autopilot". Picking it clears any earlier platform
    /// choice, so the user must choose a platform again before Next is usable.
    /// </summary>
    private async void OnVehicleGuidanceSelectionTapped(object sender, EventArgs e)
    {

        string action = await DisplayActionSheet(Instance["selection"], cancel, null, "Autopilot");
        // A null result or the cancel text both leave the page exactly as it was.
        if (action != null)
        {
            if (!action.Equals(cancel))
            {
                ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle Guidance is Selected " + action);
                SelectionWarning.IsVisible = false;
                AutopilotWarning.IsVisible = true;
                // Clearing the platform makes NextButton_Clicked show AutopilotWarning again if
                // the user advances without choosing a new platform.
                viewModel.NewVehicleModel.AutopilotPlatformOptions = null;
                if (viewModel != null)
                {
                    viewModel.NewVehicle.GuidanceSelection = "Autopilot";
                }
                // Next stays disabled until OnVehicleAutopilotOptionsTapped stores a platform and
                // enables it again.
                Next.IsEnabled = false;
                AutopilotOptionsLayout.IsEnabled = true;
                IMUYawLayout.IsEnabled = true;
                IMUPitchLayout.IsEnabled = true;
                IMURollLayout.IsEnabled = true;

            }
        }
    }

    private async void OnVehicleAutopilotOptionsTapped(object sender, EventArgs e)
    {
        // The platform choices depend on the type, make, series id, model and options already set
        // on NewVehicleModel, so those must be chosen before this handler runs.
        List<EnumTable> autopilotPlatformOptions = Vehicle.GetAutopilotPlatformOptions((int)viewModel.NewVehicleModel.Type, (int)viewModel.NewVehicleModel.VehicleMake,
        viewModel.NewVehicleModel.VehicleSeries.id, viewModel.NewVehicleModel.Model, (int)viewModel.NewVehicleModel.VehicleOptions);

        string action = await DisplayActionSheet(Instance["autopilot_platform_options"], cancel, null, EnumTable.ConvertString(autopilotPlatformOptions));

        if (action != null)
        {
            if (!action.Equals(cancel))
            {
                ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle Autopilot platform is Selected " + action);
                if (viewModel != null)
                {
                    SelectionWarning.IsVisible = false;
                    AutopilotWarning.IsVisible = false;
                    // The label is mapped back through the same list that filled the sheet, so the
                    // chosen text always has an entry.
                    AutopilotPlatformOptions platformOption = (AutopilotPlatformOptions)EnumTable.GetEnum(autopilotPlatformOptions, action);
                    viewModel.NewVehicleModel.AutopilotPlatformOptions = platformOption;
                    // The model id is keyed by the same five values plus the platform, so the
                    // platform must be stored on the line above before this lookup.
                    viewModel.NewVehicle.ModelId = Vehicle.GetModelId((int)viewModel.NewVehicleModel.Type, (int)viewModel.NewVehicleModel.VehicleMake,
                        viewModel.NewVehicleModel.VehicleSeries.id, viewModel.NewVehicleModel.Model,
                        (int)viewModel.NewVehicleModel.VehicleOptions, (int)viewModel.NewVehicleModel.AutopilotPlatformOptions);
                    // The profile id found for the model selects the profile data. That data is
                    // kept in vdbDataContent, which LoadVehicleMeasurements reads on the next
                    // step, so this order is required.
                    Persistables persist = Vehicle.GetAutopilotProfile(viewModel.NewVehicle.ModelId);
                    vdbDataContent = Vehicle.GetAutopilotProfileData(persist.autopilotProfileId);
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush("Vehicle Model has been selected " + viewModel.NewVehicle.ModelId.ToString());
                    // Reloading measurements here replaces values loaded for any earlier platform
                    // choice, including hitch and IMU values, which are reset to zero.
                    LoadVehicleMeasurements();
                    Next.IsEnabled = true;
                }
            }
        }
    }

    /// <summary>
    /// The name is stored even when it is blank. A name that is empty or only whitespace shows
    /// NameWarning and disables Next, and any other text hides the warning and enables Next.
    /// </summary>
    private async void OnVehicleNameTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // The awaited text comes from PopupClosed, which completes the task only when the OK
            // button closes the popup.
            var action = await ShowEntryPopup(Instance["enter_vehicle_name"], viewModel.NewVehicle.Name, EntryPopupStyle.PlainTextInput);
            if (action.Trim().Equals(""))
            {
                NameWarning.IsVisible = true;
                Next.IsEnabled = false;
            }
            else
            {
                NameWarning.IsVisible = false;
                Next.IsEnabled = true;
            }
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle Name is Selected " + action);
            viewModel.NewVehicle.Name = action;
        }
    }
    private async void OnVehicleRollTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // Roll is entered in degrees within 0 to 360. The popup receives these bounds, and the
            // text it returns is converted to a double and narrowed to float.
            string rollValue = await ShowEntryPopup(Instance["enter_imu_roll_angle_value"], viewModel.NewVehicle.PrimaryIMURoll.ToString(), EntryPopupStyle.NumberInput, null, 0f, 360f, DEGREE);
            viewModel.NewVehicle.PrimaryIMURoll = (float)ConvertStringToDouble(rollValue);

        }
    }
    private async void OnVehiclePitchTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // Pitch uses the same 0 to 360 degree bounds and the same conversion as roll.
            string pitchValue = await ShowEntryPopup(Instance["enter_imu_pitch_angle_value"], viewModel.NewVehicle.PrimaryIMUPitch.ToString(), EntryPopupStyle.NumberInput, null, 0f, 360f, DEGREE);
            viewModel.NewVehicle.PrimaryIMUPitch = (float)ConvertStringToDouble(pitchValue);

        }
    }
    private async void OnVehicleYawTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // Yaw uses the same 0 to 360 degree bounds and the same conversion as roll.
            string yawValue = await ShowEntryPopup(Instance["enter_imu_yaw_angle_value"], viewModel.NewVehicle.PrimaryIMUYaw.ToString(), EntryPopupStyle.NumberInput, null, 0f, 360f, DEGREE);
            viewModel.NewVehicle.PrimaryIMUYaw = (float)ConvertStringToDouble(yawValue);
        }
    }


    private async void OnVehicleAntennaHeightTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // The lower bound is 0.01 m rather than 0, so the popup is given a strictly positive
            // range of 0.01 to 20 m.
            string antennaHeightValue = await ShowEntryPopup(Instance["enter_antenna_height"], viewModel.NewVehicle.AntennaHeight.ToString(), EntryPopupStyle.NumberInput, null, 0.01f, 20f, METER);
            viewModel.NewVehicle.AntennaHeight = (float)ConvertStringToDouble(antennaHeightValue);
        }
    }
    private async void OnVehicleAntennaLeftRightOffsetTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // The left/right input style is used with a 0 to 10 m range.
            string antennaLeftrightValue = await ShowEntryPopup(Instance["enter_antenna_offset"], viewModel.NewVehicle.AntennaLeftRightOffset.ToString(), EntryPopupStyle.NumberLeftRightInput, null, 0f, 10f, METER);
            viewModel.NewVehicle.AntennaLeftRightOffset = (float)ConvertStringToDouble(antennaLeftrightValue);
        }
    }
    private async void OnVehicleAxleToAntennaTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // The title reuses SummaryAxleLabel, which SetAntennaReferencePointValue fills with
            // the label for the current reference point. The entered value is routed back through
            // that method so it lands in the front axle, rear axle or center of rotation field.
            string axleValue = await ShowEntryPopup(Instance["enter"] + " " + SummaryAxleLabel.Text, viewModel.AxleValue.ToString() + " ", EntryPopupStyle.NumberForwardBackInput, null, 0f, 20f, METER);
            SetAntennaReferencePointValue((float)ConvertStringToDouble(axleValue));
        }
    }
    private async void OnVehicleThreePointHitchTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // The forward/back input style is used, with a 0 to 20 m range.
            string threepointhitchValue = await ShowEntryPopup(Instance["enter"] + " " + SummaryThreePointHitchLabel.Text, viewModel.NewVehicle.FixedAxleToThreePointHitch.ToString(), EntryPopupStyle.NumberForwardBackInput, null, 0f, 20f, METER);
            viewModel.NewVehicle.FixedAxleToThreePointHitch = (float)ConvertStringToDouble(threepointhitchValue);
        }
    }
    private async void OnVehicleTowHitchTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // This uses the same style and 0 to 20 m range as the three-point hitch distance.
            string towHitchValue = await ShowEntryPopup(Instance["enter"] + " " + SummaryTowHitchLabel.Text, viewModel.NewVehicle.FixedAxleToTowHitch.ToString(), EntryPopupStyle.NumberForwardBackInput, null, 0f, 20f, METER);
            viewModel.NewVehicle.FixedAxleToTowHitch = (float)ConvertStringToDouble(towHitchValue);
        }
    }
    private async void OnVehicleTrackSpacingTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // Track spacing uses a 0 to 20 m range.
            string trackSpacingValue = await ShowEntryPopup(Instance["enter_track_spacing"], viewModel.NewVehicle.TrackSpacing.ToString(), EntryPopupStyle.NumberInput, null, 0f, 20f, METER);
            viewModel.NewVehicle.TrackSpacing = (float)ConvertStringToDouble(trackSpacingValue);
        }
    }
    private async void OnVehicleWheelbaseTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // Wheelbase must be at least 0.01 m. Entering it clears WheelbaseWarning, but Next is
            // enabled only when WidthWarning is also hidden.
            string wheelbaseValue = await ShowEntryPopup(Instance["enter_wheelbase"], viewModel.NewVehicle.Wheelbase.ToString(), EntryPopupStyle.NumberInput, null, 0.01f, 25f, METER);
            viewModel.NewVehicle.Wheelbase = (float)ConvertStringToDouble(wheelbaseValue);
            WheelbaseWarning.IsVisible = false;
            if (!WidthWarning.IsVisible)
            {
                Next.IsEnabled = true;
            }
        }
    }
    private async void OnVehicleWidthTapped(object sender, EventArgs e)
    {
        if (viewModel != null)
        {
            // Width must be between 0.01 and 10 m. Entering it clears WidthWarning, and Next is
            // enabled only when WheelbaseWarning is also hidden.
            string widthValue = await ShowEntryPopup(Instance["enter_physical_width"], viewModel.NewVehicle.PhysicalWidth.ToString(), EntryPopupStyle.NumberInput, null, 0.01f, 10f, METER);
            viewModel.NewVehicle.PhysicalWidth = (float)ConvertStringToDouble(widthValue);
            WidthWarning.IsVisible = false;
            if (!WheelbaseWarning.IsVisible)
                Next.IsEnabled = true;
        }
    }

    /// <summary>
    /// Load Measurements payload from VDB
    /// </summary>
    private void LoadVehicleMeasurements()
    {
        var vehicleModelData = Vehicle.GetVehicleModelData(viewModel.NewVehicle.ModelId);
        // The hitch distances and IMU angles are always reset to zero, because none of them are
        // read from the profile data below.
        viewModel.NewVehicle.AntennaToThreePointHitch = 0;
        viewModel.NewVehicle.AntennaToTowHitch = 0;
        viewModel.NewVehicle.FixedAxleToThreePointHitch = 0;
        viewModel.NewVehicle.FixedAxleToTowHitch = 0;
        viewModel.NewVehicle.PrimaryIMUYaw = 0;
        viewModel.NewVehicle.PrimaryIMUPitch = 0;
        viewModel.NewVehicle.PrimaryIMURoll = 0;
        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Load the measurements data from VDB");


        // Each key is applied only when present in vdbDataContent. A missing key leaves the
        // current value on NewVehicle untouched.
        if (HasVdbValue("vbl", vdbDataContent))
        {
            viewModel.NewVehicle.Wheelbase = GetVdbValueAsFloat("vbl", vdbDataContent, 0f);
        }
        if (HasVdbValue("trw", vdbDataContent))
        {
            viewModel.NewVehicle.TrackSpacing = GetVdbValueAsFloat("trw", vdbDataContent, 0f);
        }
        if (HasVdbValue("alx", vdbDataContent))
        {
            // The reference point must be resolved from the vehicle type and subtype before
            // SetAntennaReferencePointValue runs, because that method chooses which field to write
            // from antennaReferencePoint.
            float referencePointValue = GetVdbValueAsFloat("alx", vdbDataContent, 0f);
            antennaReferencePointValue = referencePointValue;
            antennaReferencePoint = GetAntennaReferencePoint(viewModel.NewVehicleModel.Type, viewModel.NewVehicle.GetVehicleSubTypeId());
            SetAntennaReferencePointValue(referencePointValue);
        }
        if (HasVdbValue("vwi", vdbDataContent))
        {
            viewModel.NewVehicle.PhysicalWidth = GetVdbValueAsFloat("vwi", vdbDataContent, 0f);
        }
        if (HasVdbValue("aly", vdbDataContent))
        {
            viewModel.NewVehicle.AntennaLeftRightOffset = GetVdbValueAsFloat("aly", vdbDataContent, 0f);
        }
        if (HasVdbValue("alz", vdbDataContent))
        {
            // The height is stored as a magnitude, so a profile value of -2.5 becomes 2.5, which
            // fits the popup's positive range.
            viewModel.NewVehicle.AntennaHeight = Math.Abs(GetVdbValueAsFloat("alz", vdbDataContent, 0f));
        }
        // Warnings are set after all keys are applied, so a width or wheelbase that the profile
        // did not supply and that is still zero gets flagged.
        SetWarnings();
    }

    /// <summary>
    /// Only an exact zero raises a warning. Any nonzero value, in range or not, hides it.
    /// </summary>
    private void SetWarnings()
    {

        if (viewModel.NewVehicle.PhysicalWidth == 0)
            WidthWarning.IsVisible = true;
        else
            WidthWarning.IsVisible = false;

        if (viewModel.NewVehicle.Wheelbase == 0)
            WheelbaseWarning.IsVisible = true;
        else
            WheelbaseWarning.IsVisible = false;
    }
    /// <summary>
    /// Stores an axle-to-antenna distance in the NewVehicle field that matches
    /// antennaReferencePoint, and labels the row to match. If the reference point is null or has no
    /// matching case, the label keeps its previous text and no field is written, but AxleValue is
    /// still updated.
    /// </summary>
    private void SetAntennaReferencePointValue(float value)
    {
        if (antennaReferencePoint != null)
        {
            switch (antennaReferencePoint)
            {
                case AntennaReferencePoint.FRONT_AXLE:
                    AxleLabel.Text = Instance["front_axel_to_antenna"];
                    viewModel.NewVehicle.FrontAxleToAntenna = value;
                    break;
                case AntennaReferencePoint.REAR_AXLE:
                    AxleLabel.Text = Instance["rear_axel_to_antenna"];
                    viewModel.NewVehicle.RearAxleToAntenna = value;
                    break;
                case AntennaReferencePoint.CENTER_OF_ROTATION:
                    AxleLabel.Text = Instance["antenna_to_center_of_rotation"];
                    viewModel.NewVehicle.CenterOfRotation = value;
                    break;
                default:
                    break;
            }
        }
        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle Anteena Refernece point " + AxleLabel.Text);
        // The summary label is copied before the "(3)" suffix is added, so the summary shows the
        // label without it.
        SummaryAxleLabel.Text = AxleLabel.Text;
        AxleLabel.Text += "(3)";
        viewModel.AxleValue = value;
    }

    /// <summary>
    /// Reads the opposite way from SetAntennaReferencePointValue: it copies the stored distance for
    /// the current reference point into AxleValue and sets the same labels.
    /// </summary>
    private void SetAntennaReferencePointViewmodelValue()
    {
        if (antennaReferencePoint != null)
        {
            switch (antennaReferencePoint)
            {
                case AntennaReferencePoint.FRONT_AXLE:
                    AxleLabel.Text = Instance["front_axel_to_antenna"];
                    viewModel.AxleValue = viewModel.NewVehicle.FrontAxleToAntenna;
                    break;
                case AntennaReferencePoint.REAR_AXLE:
                    AxleLabel.Text = Instance["rear_axel_to_antenna"];
                    viewModel.AxleValue = viewModel.NewVehicle.RearAxleToAntenna;
                    break;
                case AntennaReferencePoint.CENTER_OF_ROTATION:
                    AxleLabel.Text = Instance["antenna_to_center_of_rotation"];
                    viewModel.AxleValue = viewModel.NewVehicle.CenterOfRotation;
                    break;
                default:
                    break;
            }
        }
        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle Anteena Refernece point " + AxleLabel.Text);
        SummaryAxleLabel.Text = AxleLabel.Text;
        AxleLabel.Text += "(3)";
    }
    /// <summary>
    /// check the vechile name with different name and append the incremental number
    /// </summary>
    private static string CheckAgainstCurrentNames(string currentName)
    {
        IDictionary<string, string> names = Vehicle.GetVehicleNames();
        int matchCount = 0;
        foreach (var k in names.Keys)
        {
            // Contains is a case-sensitive substring test, so a name such as "Big Tractor" also
            // counts as a match for "Tractor".
            if (names[k].Contains(currentName))
                matchCount++;
        }
        if (matchCount > 0)
            currentName = currentName + "_" + matchCount;
        return currentName;
    }
    /// <summary>
    /// Show the popup for input 
    /// </summary>
    public Task<string> ShowEntryPopup(string title, string value, EntryPopupStyle entryPopupStyle, string subText = null, float minValue
        = 0, float maxValue = int.MaxValue, string unit = "")
    {
        // Each call installs a fresh completion source. A task returned by an earlier call can no
        // longer be completed through PopupClosed.
        SetEntryPopupTask(new TaskCompletionSource<string>());
        EntryPopup entryPopup = new EntryPopup(title, value, entryPopupStyle, new string[] { ok, cancel })
        {
            MinValue = minValue,
            MaxValue = maxValue,
            SubText = subText,
            Unit = unit,
        };
        // PopupClosed completes the task returned below. The caller's await resumes only when that
        // happens.
        entryPopup.PopupClosed += PopupClosed;
        entryPopup.Show();
        return GetEntryPopupTask().Task;
    }
    /// <summary>
    /// call back from the popup
    /// </summary>
    public void PopupClosed(object sender, EntryPopupClosedArgs closedArgs)
    {
        // The upper-cased button text is compared with ok, so other buttons, including cancel,
        // never set a result.
        if (closedArgs.Button.ToUpper() == ok)
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "POPUP value entered " + closedArgs.Text);
            // TrySetResult ignores a second completion, and the null-conditional skips the call if
            // no source has been set.
            EntryPopupTaskCompletion?.TrySetResult(closedArgs.Text);
        }
    }
    /// <summary>
    /// SetEntryPopupTask
    /// </summary>
    public void SetEntryPopupTask(TaskCompletionSource<string> taskSource)
    {
        EntryPopupTaskCompletion = taskSource;
    }
    /// <summary>
    /// GetEntryPopupTask
    /// </summary>
    public TaskCompletionSource<string> GetEntryPopupTask()
    {
        return EntryPopupTaskCompletion;
    }
    /// <summary>
    /// SetEntryPopValues
    /// </summary>
    public void SetEntryPopValues(string value)
    {
        if (viewModel != null)
        {
            viewModel.NewVehicle.Name = value;
        }
    }
    /// <summary>
    /// PageBroughtToTop
    /// </summary>
    public override void PageBroughtToTop()
    {
        // Without a connected device, or with a Bluetooth device while Bluetooth is off, the page
        // pops itself and skips the setup below.
        if (ConnectedDevice == null
          || (ConnectedDevice.DeviceType == DeviceType.BLUETOOTH_DEVICE && !ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn()))
        {
            NavigateToRootPage();
            return;
        }

        // The parser gets the select-vehicle delegate only while the page is on top.
        // OnDisappearing sets it back to null.
        VDBUploadPacketParser.Instance.SetSelectVehicleDelegate(selectVehicleDelegate);
        // The view model is read from BindingContext every time the page comes to the top, so
        // handlers use whatever context is bound now.
        viewModel = BindingContext as VehicleCreationViewModel;
        viewModel?.PageAppearing();
    }
    /// <summary>
    /// PagePoppedFromStack
    /// </summary>
    public override void PagePoppedFromStack()
    {
    }
    /// <summary>
    /// NavigateToRootPage
    /// </summary>
    private void NavigateToRootPage()
    {
        // Only the top page is popped, and the pop runs on the main thread so it can be called
        // from any thread.
        if (Navigation.NavigationStack.Count > 0)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopAsync();
            });
        }
    }
    /// <summary>
    /// user override on appear event
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // PageBroughtToTop runs only when this page is the top entry of App.PageStack.
        if (App.PageStack.Peek().Equals(this))
            PageBroughtToTop();
    }
    /// <summary>
    /// user override on disappear event
    /// </summary>
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        VDBUploadPacketParser.Instance.SetSelectVehicleDelegate(null);
    }
    /// <summary>
    /// Selectvehicle
    /// </summary>
    private void SelectVehicle(bool isSelected)
    {
        // Sets the selection flag and persists it through UpdateVehicle before leaving the page.
        if (viewModel != null)
        {
            viewModel.NewVehicle.IsSelected = isSelected;
            viewModel.NewVehicle.UpdateVehicle();
        }
        NavigateToRootPage();
    }
    /// <summary>
    /// user overlide button click event.
    /// </summary>
    private void NextButton_Clicked(object sender, EventArgs e)
    {
        string next = Instance["next"];
        Back.IsEnabled = true;
        // Each branch moves CurrentPage forward one step, swaps which layout is visible and sets
        // the button text. From SUMMARY it saves the vehicle instead of moving on.
        if (CurrentPage == PAGES.VEHICLE_TYPE)
        {
            Next.Text = next;
            // A vehicle without an autopilot profile cannot move past the first step. An error
            // alert is shown and Back is disabled again.
            if (isAutoPilotProfile)
            {
                //if the selection is null than set the selection warning visible and disable the next button
                if (viewModel.NewVehicle.GuidanceSelection == null)
                {
                    SelectionWarning.IsVisible = true;
                }
                //if the autopilot options are null than set make autopilot options warning visible and disable the next button
                else if (viewModel.NewVehicleModel.AutopilotPlatformOptions == null)
                {
                    AutopilotWarning.IsVisible = true;
                }
                // The page still advances to GUIDANCE when a warning is showing. Only Next is
                // disabled, so the user has to fix the selection there.
                if (AutopilotWarning.IsVisible || SelectionWarning.IsVisible)
                {
                    Next.IsEnabled = false;
                }
                CurrentPage = PAGES.GUIDANCE;
                VehicleTypeLayout.IsVisible = false;
                GuidanceLayout.IsVisible = true;
            }
            else {
                Back.IsEnabled = false;
                AlertUtil.Instance.DisplayAlert(Instance["error"], Instance["select_autopilot_vehicle"], ok, null);
            }
        }
        else if (CurrentPage == PAGES.GUIDANCE)
        {
            CurrentPage = PAGES.ANTENNA;
            Next.Text = next;
            GuidanceLayout.IsVisible = false;
            AntennaLayout.IsVisible = true;
        }
        else if (CurrentPage == PAGES.ANTENNA)
        {
            // As with guidance, the step still advances to MEASUREMENTS with Next disabled while
            // the width or wheelbase warning is visible.
            if (WidthWarning.IsVisible || WheelbaseWarning.IsVisible)
            {
                Next.IsEnabled = false;
            }
            CurrentPage = PAGES.MEASUREMENTS;
            Next.Text = next;
            AntennaLayout.IsVisible = false;
            MeasurementsLayout.IsVisible = true;
        }
        else if (CurrentPage == PAGES.MEASUREMENTS)
        {
            CurrentPage = PAGES.SUMMARY;
            Next.Text = Instance["finish"];
            MeasurementsLayout.IsVisible = false;
            SummaryLayout.IsVisible = true;
        }
        else if (CurrentPage == PAGES.SUMMARY)
        {
            if (viewModel != null)
            {

                ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle finish is tapped ");
                // Editing updates the existing record and marks it not selected. Creating inserts
                // a new record. Both paths set userAutopilotId to -1 first.
                if (IsEdit)
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle Edited ");
                    viewModel.NewVehicle.userAutopilotId = -1;
                    viewModel.NewVehicle.IsSelected = false;
                    viewModel.NewVehicle.UpdateVehicle();
                    NavigateToRootPage();
                }
                else
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle Created ");
                    viewModel.NewVehicle.userAutopilotId = -1;
                    viewModel.NewVehicle.InsertVehicle();
                }

                NavigateToRootPage();
            }
        }
    }

    /// <summary>
    /// A profile id of 0 is treated as "no autopilot profile" for the given model.
    /// </summary>
    private bool IsAutopilotProfile(int modelId)
    {
        var persist = Vehicle.GetAutopilotProfile(modelId);
        bool result = persist.autopilotProfileId != 0;
        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle is Autopilot " + result.ToString());
        return result;
    }
    private void BackButton_Clicked(object sender, EventArgs e)
    {

        Next.Text = Instance["next"];
        // Going back from GUIDANCE returns to the first step, which has no earlier step, so Back
        // is disabled.
        if (CurrentPage == PAGES.GUIDANCE)
            Back.IsEnabled = false;
        else
            Back.IsEnabled = true;   
        // Next is enabled on every back step, whatever warnings the page being returned to has
        // shown.
        Next.IsEnabled = true;
        if (CurrentPage == PAGES.GUIDANCE)
        {
            CurrentPage = PAGES.VEHICLE_TYPE;
            GuidanceLayout.IsVisible = false;
            VehicleTypeLayout.IsVisible = true;
          
        }
        else if (CurrentPage == PAGES.ANTENNA)
        {
            CurrentPage = PAGES.GUIDANCE;
            AntennaLayout.IsVisible = false;
            GuidanceLayout.IsVisible = true;

        }
        else if (CurrentPage == PAGES.MEASUREMENTS)
        {
            CurrentPage = PAGES.ANTENNA;
            MeasurementsLayout.IsVisible = false;
            AntennaLayout.IsVisible = true;

        }
        else if (CurrentPage == PAGES.SUMMARY)
        {
            // Returning from SUMMARY resets the button text from "finish" to "next" through the
            // assignment above.
            CurrentPage = PAGES.MEASUREMENTS;
            MeasurementsLayout.IsVisible = true;
            SummaryLayout.IsVisible = false;

        }
    }

    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        // Cancel pops the page without saving anything that was entered.
        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle cancel button is pressed");
        NavigateToRootPage();
    }
}
