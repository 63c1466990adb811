/*
 * Runs an auto-calibration screen. Whenever the page is on top, it gives three callbacks to the
 * shared AutocalibrationPacketParser singleton. The parser then pushes tap values, progress
 * percentages and a finish signal back through them into the AutocalPageViewModel bound as
 * BindingContext. The view model's AutocalState string, holding the localized "engage" or
 * "disengage" text, records which mode the single toggle control is in. A finish without
 * disengagement pushes a summary page, and popping the page resets the parser and stops its timer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Shifter.Controls;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Parser;
using Shifter.Util;
using Shifter.ViewModels;
using ShifterApp.Helpers;
using ShifterApp.Translation;

namespace Shifter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutocalPage : TBBasePage
    {
        /// <summary>
        /// Receives a dictionary keyed by field name; TapValueChanged copies only the keys it
        /// recognises into the view model.
        /// </summary>
        private delegate void TapValueDelegate(IDictionary<string, string> TapValues);

        /// <summary>
        /// These three strings are forwarded unchanged to SummaryData and to the view model's
        /// SetData.
        /// </summary>
        private string HardwareModel = "";
        private string DeviceSerialNumber = "";
        private string FWVersion = "";
        private DeviceModel ConnectedDevice;
        /// <summary>
        /// Delegate instances are created once in the constructor and kept in fields, so the same
        /// objects are handed to the parser each time the page returns to the top.
        /// </summary>
        private TapValueDelegate tapValueDelegate;

        /// <summary>
        /// percent is on a 0 to 100 scale; isReset chooses an instant jump over an animated move.
        /// </summary>
        private delegate void ProgressDelegate(double percent, bool isReset);
        private ProgressBar progressBar;
        private ProgressDelegate progressDelegate;
        /// <summary>
        /// isDisengaged true means calibration ended through a manual override rather than by
        /// completing.
        /// </summary>
        private delegate void CalibrationFinishDelegate(bool isDisengaged);
        private CalibrationFinishDelegate calibrationFinishDelegate;
        private string ok;
        public AutocalPage(DeviceModel connectedDevice, string hardwareModel, string deviceSerialNumber, string fwVersion)
        {
            InitializeComponent();
            progressBar = ProgressValue;
            ok = ResourceLoader.Instance["Ok"];

            // The instructions alert is raised during construction, before the page has appeared.
            AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["autocal_label"], ResourceLoader.Instance["autocal_instructions1"] + "\n\n" + ResourceLoader.Instance["autocal_instructions2"], ResourceLoader.Instance["Ok"]);

            var BackIconRecognizer = new TapGestureRecognizer();
            BackIconRecognizer.Tapped += async (s, e) =>
            {
                // The back icon leaves only once the parser reports completion; otherwise it shows
                // the in-progress alert and stays.
                if (AutocalibrationPacketParser.Instance.IsAutocalComplete()) await Navigation.PopAsync();
                else
                {
                    AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["autocal_progress"], ResourceLoader.Instance["autocal_disengage"], ResourceLoader.Instance["Ok"]
                        );
                }

                return;
            };
            BackIcon.GestureRecognizers.Add(BackIconRecognizer);

            ConnectedDevice = connectedDevice;
            HardwareModel = hardwareModel;
            DeviceSerialNumber = deviceSerialNumber;
            FWVersion = fwVersion;
            // These callbacks reach the parser only when PageBroughtToTop registers them.
            tapValueDelegate = new TapValueDelegate(TapValueChanged);
            progressDelegate = new ProgressDelegate(ProgressValueChanged);
            calibrationFinishDelegate = new CalibrationFinishDelegate(CalibrationFinished);
        }

        private async void ProgressValueChanged(double percent, bool isReset)
        {
            // Progress updates are dropped unless the page is bound to an AutocalPageViewModel.
            if (BindingContext is AutocalPageViewModel)
            {
                if (isReset)
                {
                    // For example, percent 40 becomes 0.4 and is set with zero duration; the
                    // non-reset path animates to the same value over 1500 ms.
                    await ProgressValue.ProgressTo(percent / 100, 0, Easing.Linear);
                }
                else
                {
                    await ProgressValue.ProgressTo(percent / 100, 1500, Easing.Linear);
                }
            }
        }

        private async void CalibrationFinished(bool isDisengaged)
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("Calibration Finished");
            AutocalPageViewModel model = BindingContext as AutocalPageViewModel;
            if(model != null)
            {
                // The state returns to "engage" in both outcomes, so the toggle is ready to start
                // a new run.
                model.AutocalState = ResourceLoader.Instance["engage"];
                if(!isDisengaged)
                {
                    await Navigation.PushAsync(new SummaryData(ConnectedDevice, HardwareModel, DeviceSerialNumber, FWVersion));
                }
                else
                {
                    AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["warning"], ResourceLoader.Instance["disengage_manual_override"], ok);
                }
            }
        }

        /// <summary>
        /// Keys missing from the dictionary leave the previous view model value in place.
        /// </summary>
        private void TapValueChanged(IDictionary<string, string> UpdatedValues)
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("AutocalPage.xaml.cs " + UpdatedValues.Count.ToString());
            AutocalPageViewModel model = BindingContext as AutocalPageViewModel;
            if (model != null)
            {
                if(UpdatedValues.ContainsKey("DesiredSpeed"))
                    model.DesiredSpeed = UpdatedValues["DesiredSpeed"];

                if (UpdatedValues.ContainsKey("MeasuredSpeed"))
                    model.MeasuredSpeed = UpdatedValues["MeasuredSpeed"];

                if (UpdatedValues.ContainsKey("MeasuredSteeringAngle"))
                    model.MeasuredSteeringAngle = UpdatedValues["MeasuredSteeringAngle"];

                if (UpdatedValues.ContainsKey("Status"))
                    model.Status = UpdatedValues["Status"];

                if (UpdatedValues.ContainsKey("TurnDirection"))
                    model.TurnDirection = UpdatedValues["TurnDirection"];
            }
        }
        private void NavigateToRootPage()
        {
            if (Navigation.NavigationStack.Count > 0)
            {
                // The pop is dispatched to the main thread rather than awaited inline.
                Device.BeginInvokeOnMainThread(async () => await Navigation.PopToRootAsync());
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The parser callbacks are registered only when this page is on top of App.PageStack.
            if (App.PageStack.Peek().Equals(this)) PageBroughtToTop();

            //if the device gets disconnected, just navigate to the root page
            if (ConnectedDevice == null || (ConnectedDevice.DeviceType == DeviceType.BLUETOOTH_DEVICE && !ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn()))
            {
                // The disconnect test fails when there is no device, or when a Bluetooth device is
                // used and Bluetooth is off.
                NavigateToRootPage();
            }
            else
            {
                AutocalPageViewModel model = BindingContext as AutocalPageViewModel;

                // Values and progress are cleared only in the "engage" state; when the page
                // reappears during a run ("disengage"), the current readings are kept.
                if (model.AutocalState.Equals(ResourceLoader.Instance["engage"]))
                {
                    model?.InitializeValues();
                    ProgressValue.Progress = 0;
                }

                // SetData runs on every appearance that passes the connection check, whatever the
                // calibration state.
                model?.SetData(HardwareModel, DeviceSerialNumber, FWVersion);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        public override void PageBroughtToTop()
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("PageBrought to top");
            // Keeps the screen on and then re-points all three parser callbacks at this page.
            ServiceHelper.GetService<ICommonUtil>().KeepscreenON();
            AutocalibrationPacketParser.Instance.SetTapValuesDelegate(tapValueDelegate);
            AutocalibrationPacketParser.Instance.SetProgressPercentDelegate(progressDelegate);
            AutocalibrationPacketParser.Instance.SetCalibrationFinishDelegate(calibrationFinishDelegate);
        }

        public override void PagePoppedFromStack()
        {
            // The parser is reset before its timer is stopped whenever the page leaves the stack.
            AutocalibrationPacketParser.Instance.ResetAutocal();
            AutocalibrationPacketParser.Instance.StopTimer();
        }

        protected override bool OnBackButtonPressed()
        {
            AutocalPageViewModel model = BindingContext as AutocalPageViewModel;
            // When IsAllowBackPress is false, the press is swallowed without any alert.
            if (model != null && model.IsAllowBackPress)
            {
                // A "disengage" state means calibration is running, so leaving is refused with an
                // alert.
                if (model.AutocalState.Equals(ResourceLoader.Instance["disengage"]))
                {
                    AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["autocal_progress"], ResourceLoader.Instance["autocal_disengage"], ResourceLoader.Instance["Ok"]);
                }
                else
                {
                    base.OnBackButtonPressed();
                }
            }
            // Returning true marks the press as handled in every branch.
            return true;
        }

        void OnAutocalStateTapped(object sender, EventArgs e)
        {
            AutocalPageViewModel model = BindingContext as AutocalPageViewModel;
            if(model != null)
            {
                // Engage path: zeroes the bar, resets the readings, flips the label to "disengage"
                // and then starts the parser.
                if (model.AutocalState.Equals(ResourceLoader.Instance["engage"]))
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush("Engage Tapped");
                    ProgressValue.Progress = 0;
                    model.InitializeValues();
                    model.AutocalState = ResourceLoader.Instance["disengage"];
                    AutocalibrationPacketParser.Instance.StartAutocal();
                }
                else
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush("Disengage Tapped");
                    model.AutocalState = ResourceLoader.Instance["engage"];
                    // Disengage path: the parser is paused, not reset, and the label returns to
                    // "engage".
                    AutocalibrationPacketParser.Instance.PauseAutocal();
                }
            }

        }

        void OnStartOverTapped(object sender, EventArgs e)
        {
            AutocalPageViewModel model = BindingContext as AutocalPageViewModel;
            if (model != null)
            {
                // Uses the reset path so the bar jumps to zero with no animation.
                ProgressValueChanged(0, true);
                model.InitializeValues();
                AutocalibrationPacketParser.Instance.StartOverAutocal();
                // The state is set to "engage", so the next toggle tap starts a fresh run.
                model.AutocalState = ResourceLoader.Instance["engage"];
            }
        }
    }
}
