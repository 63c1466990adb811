/*
 * Adapts the vehicle setup screen to the chosen vehicle type and handles leaving the setup.
 * SetVehicleMeasurementImage shows or hides the tow hitch, three-point hitch and track spacing
 * rows. It writes translated labels tagged with the number each measurement carries on the
 * diagram, and picks the side and top images for both the antenna and measurement views.
 * OnBackButtonPressed swallows every hardware back press and, when the view model allows it, opens
 * a quit prompt through ShowQuitAlert. Confirming that prompt calls PositiveButtonClicked, which
 * goes back to the root page.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Shifter.Database.Model;
using Shifter.DependencyInterface;
using Shifter.Util;
using Shifter.ViewModels;
using ShifterApp.Helpers;
using ShifterApp.Translation;
using System;

namespace Shifter.Views
{
	public partial class VehicleCreationPage : TBBasePage
	{
		/// <summary>
		/// Every case sets the visibility of all three optional rows plus the wheelbase and width
		/// labels. Diagram numbers follow the rows shown for that type: TRACTOR_2WD_MFWD gives tow
		/// hitch 4, three-point hitch 5, wheelbase 6 and width 7, while TRUCK, with no hitch rows,
		/// starts wheelbase at 4 and width at 5. A null type, or one without a case, leaves all
		/// rows, labels and images as they were.
		/// </summary>
		private void SetVehicleMeasurementImage(VehicleType? type)
		{
			// Both texts are resolved once before the switch, and each case appends its own
			// diagram number to them.
			string wheelbaseNumbered = ShifterApp.Translation.ResourceLoader.Instance["wheelbase"];
			string widthNumbered = ShifterApp.Translation.ResourceLoader.Instance["width"];
			// The chosen type is logged and flushed before any control changes, so it is on record
			// before the layout is touched.
			ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG+ "Vehicle Measuremnet image and threepoint and two hitch are set " + type);
			switch (type)
			{
				case VehicleType.COMBINE:
					{
						ThreePointHitchLayout.IsVisible = true;
						// The summary label keeps the bare translated text, and the edit-row label
						// is built from it plus the number, so both show the same wording; for a
						// combine the row reads the translated text followed by (4).
						SummaryThreePointHitchLabel.Text = ResourceLoader.Instance["front_axel_attachment_point"];
						ThreePointHitchLabel.Text = SummaryThreePointHitchLabel.Text + " (4)";
						TowHitchLayout.IsVisible = false;
						TrackSpacingLayout.IsVisible = false;
						WheelbaseLabel.Text = wheelbaseNumbered + " (5)";
						WidthLabel.Text = widthNumbered + " (6)";
						//Antenna image
						this.VehicleAntennaSideView.Source = "combine_measurements_side_view.png";
						this.VehicleAntennaTopView.Source = "combine_measurements_top_view.png";

						//Measurement image:
						this.VehicleMeasurementSideView.Source = "combine_measurements_side_view.png";
						this.VehicleMeasurementTopView.Source = "combine_measurements_top_view.png";

					}
					break;
				case VehicleType.FLOATER:
					{
						TowHitchLayout.IsVisible = false;
						ThreePointHitchLayout.IsVisible = false;
						TrackSpacingLayout.IsVisible = false;
						WheelbaseLabel.Text = wheelbaseNumbered + " (4)";
						WidthLabel.Text = widthNumbered + " (5)";
						//Antenna image
						this.VehicleAntennaSideView.Source = "floater_measurements_side_view";
						this.VehicleAntennaTopView.Source = "floater_measurements_top_view";

						//Measurement image:
						this.VehicleMeasurementSideView.Source = "floater_measurements_side_view";
						this.VehicleMeasurementTopView.Source = "floater_measurements_top_view";

					}
					break;
				case VehicleType.HARVESTER:
					{
						ThreePointHitchLayout.IsVisible = true;
						// Harvester and swather/windrower repeat the combine layout exactly,
						// differing only in their images.
						SummaryThreePointHitchLabel.Text = ShifterApp.Translation.ResourceLoader.Instance["front_axel_attachment_point"];
						ThreePointHitchLabel.Text = SummaryThreePointHitchLabel.Text + " (4)";
						TowHitchLayout.IsVisible = false;
						TrackSpacingLayout.IsVisible = false;
						WheelbaseLabel.Text = wheelbaseNumbered + " (5)";
						WidthLabel.Text = widthNumbered + " (6)";
						//Antenna image
						this.VehicleAntennaSideView.Source = "harvester_measurements_side_view";
						this.VehicleAntennaTopView.Source = "harvester_measurements_top_view";

						//Measurement image:
						this.VehicleMeasurementSideView.Source = "harvester_measurements_side_view";
						this.VehicleMeasurementTopView.Source = "harvester_measurements_top_view";

					}
					break;
				case VehicleType.SPRAYER:
					{

						TowHitchLayout.IsVisible = false;
						ThreePointHitchLayout.IsVisible = true;
						SummaryThreePointHitchLabel.Text = ShifterApp.Translation.ResourceLoader.Instance["rear_axle_hitch"];
						// Here the hitch is numbered 6, after wheelbase 4 and width 5, whereas in
						// the other hitch-bearing types the hitch rows take the lower numbers.
						ThreePointHitchLabel.Text = SummaryThreePointHitchLabel.Text + " (6)";
						TrackSpacingLayout.IsVisible = false;
						WheelbaseLabel.Text = wheelbaseNumbered + " (4)";
						WidthLabel.Text = widthNumbered + " (5)";
						//Antenna image
						this.VehicleAntennaSideView.Source = "sprayer_measurements_side_view";
						this.VehicleAntennaTopView.Source = "sprayer_measurements_top_view";

						//Measurement image:
						this.VehicleMeasurementSideView.Source = "sprayer_measurements_side_view";
						this.VehicleMeasurementTopView.Source = "sprayer_measurements_top_view";

					}
					break;
				case VehicleType.SWATHER_WINDROWER:
					{
						ThreePointHitchLayout.IsVisible = true;
						SummaryThreePointHitchLabel.Text = ShifterApp.Translation.ResourceLoader.Instance["front_axel_attachment_point"];
						ThreePointHitchLabel.Text = SummaryThreePointHitchLabel.Text + " (4)";
						TowHitchLayout.IsVisible = false;
						TrackSpacingLayout.IsVisible = false;
						WheelbaseLabel.Text = wheelbaseNumbered + " (5)";
						WidthLabel.Text = widthNumbered + " (6)";

						//Antenna image
						this.VehicleAntennaSideView.Source = "swather_windrower_measurements_side_view";
						this.VehicleAntennaTopView.Source = "swather_windrower_measurements_top_view";

						//Measurement image:
						this.VehicleMeasurementSideView.Source = "swather_windrower_measurements_side_view";
						this.VehicleMeasurementTopView.Source = "swather_windrower_measurements_top_view";
					}
					break;
				case VehicleType.TRACTOR_2WD_MFWD:
					{

						TowHitchLayout.IsVisible = true;
						// Tractors are the only types showing both hitch rows; each one follows
						// the same summary-then-numbered-label pattern, tow hitch first.
						SummaryTowHitchLabel.Text = ShifterApp.Translation.ResourceLoader.Instance["rear_axle_tow_hitch"];
						TowHitchLabel.Text = SummaryTowHitchLabel.Text + " (4)";
						ThreePointHitchLayout.IsVisible = true;
						SummaryThreePointHitchLabel.Text = ShifterApp.Translation.ResourceLoader.Instance["rear_axle_hitch"];
						ThreePointHitchLabel.Text = SummaryThreePointHitchLabel.Text + " (5)";
						TrackSpacingLayout.IsVisible = false;
						WheelbaseLabel.Text = wheelbaseNumbered + " (6)";
						WidthLabel.Text = widthNumbered + " (7)";

						//Antenna image
						this.VehicleAntennaSideView.Source = "tractor_2wd_mfwd_measurements_side_view";
						this.VehicleAntennaTopView.Source = "tractor_2wd_mfwd_measurements_top_view";

						//Measurement image:
						this.VehicleMeasurementSideView.Source = "tractor_2wd_mfwd_measurements_side_view";
						this.VehicleMeasurementTopView.Source = "tractor_2wd_mfwd_measurements_top_view";

					}
					break;
				case VehicleType.TRACTOR_4WD:
					{

						TowHitchLayout.IsVisible = true;
						// The 4WD tractor uses front-axle texts for both hitches, where the
						// 2WD/MFWD tractor uses rear-axle texts.
						SummaryTowHitchLabel.Text = ShifterApp.Translation.ResourceLoader.Instance["front_axle_tow_hitch"];
						TowHitchLabel.Text = SummaryTowHitchLabel.Text + " (4)";
						ThreePointHitchLayout.IsVisible = true;
						SummaryThreePointHitchLabel.Text = ShifterApp.Translation.ResourceLoader.Instance["front_axle_hitch"];
						ThreePointHitchLabel.Text = SummaryThreePointHitchLabel.Text + " (5)";
						TrackSpacingLayout.IsVisible = false;
						WheelbaseLabel.Text = wheelbaseNumbered + " (6)";
						WidthLabel.Text = widthNumbered + " (7)";

						//Antenna image
						this.VehicleAntennaSideView.Source = "tractor_4wd_measurements_side_view";
						this.VehicleAntennaTopView.Source = "tractor_4wd_measurements_top_view";

						//Measurement image:
						this.VehicleMeasurementSideView.Source = "tractor_4wd_measurements_side_view";
						this.VehicleMeasurementTopView.Source = "tractor_4wd_measurements_top_view";
					}
					break;
				case VehicleType.TRACTOR_TRACKED:
					{
						TowHitchLayout.IsVisible = true;
						SummaryTowHitchLabel.Text = ShifterApp.Translation.ResourceLoader.Instance["center_tow_hitch"];
						TowHitchLabel.Text = SummaryTowHitchLabel.Text + " (4)";
						ThreePointHitchLayout.IsVisible = true;
						SummaryThreePointHitchLabel.Text = ShifterApp.Translation.ResourceLoader.Instance["center_hitch"];
						ThreePointHitchLabel.Text = SummaryThreePointHitchLabel.Text + " (5)";
						TrackSpacingLayout.IsVisible = false;
						WheelbaseLabel.Text = wheelbaseNumbered + " (6)";
						WidthLabel.Text = widthNumbered + " (7)";

						//Antenna image
						this.VehicleAntennaSideView.Source = "tractor_tracked_measurements_side_view";
						this.VehicleAntennaTopView.Source = "tractor_tracked_measurements_top_view";

						//Measurement image:
						this.VehicleMeasurementSideView.Source = "tractor_tracked_measurements_side_view";
						this.VehicleMeasurementTopView.Source = "tractor_tracked_measurements_top_view";

					}
					break;
				case VehicleType.TRUCK:
					{
						TrackSpacingLayout.IsVisible = false;
						TowHitchLayout.IsVisible = false;
						ThreePointHitchLayout.IsVisible = false;
						WheelbaseLabel.Text = wheelbaseNumbered + " (4)";
						WidthLabel.Text = widthNumbered + " (5)";

						//Antenna image
						this.VehicleAntennaSideView.Source = "truck_measurements_side_view";
						this.VehicleAntennaTopView.Source = "truck_measurements_top_view";

						//Measurement image:
						this.VehicleMeasurementSideView.Source = "truck_measurements_side_view";
						this.VehicleMeasurementTopView.Source = "truck_measurements_top_view";

					}
					break;

				// This case sets no image sources, so the antenna and measurement views keep
				// whatever images the previously selected type left. Track spacing is the only
				// optional row shown, and wheelbase and width are numbered 5 and 6.
				case VehicleType.DRAINAGE_MACHINE:
					{
						TrackSpacingLayout.IsVisible = true;
						TowHitchLayout.IsVisible = false;
						ThreePointHitchLayout.IsVisible = false;
						WheelbaseLabel.Text = wheelbaseNumbered + " (5)";
						WidthLabel.Text = widthNumbered + " (6)";
						break;
					}
				case VehicleType.RICE_TRANSPLANTER:
					{

						TowHitchLayout.IsVisible = false;
						ThreePointHitchLayout.IsVisible = true;
						SummaryThreePointHitchLabel.Text = ShifterApp.Translation.ResourceLoader.Instance["rear_axle_hitch"];
						ThreePointHitchLabel.Text = SummaryThreePointHitchLabel.Text + " (4)";
						TrackSpacingLayout.IsVisible = false;
						WheelbaseLabel.Text = wheelbaseNumbered + " (5)";
						WidthLabel.Text = widthNumbered + " (6)";
						//Antenna image
						this.VehicleAntennaSideView.Source = "rice_planter_measurements_side_view";
						this.VehicleAntennaTopView.Source = "rice_planter_measurements_top_view";

						//Measurement image:
						this.VehicleMeasurementSideView.Source = "rice_planter_measurements_side_view";
						this.VehicleMeasurementTopView.Source = "rice_planter_measurements_top_view";

					}
					break;
			}
			// These lines run after the switch, so the summary section mirrors whatever the chosen
			// case left visible, including when no case matched.
			SummaryThreePointHitchLayout.IsVisible = ThreePointHitchLayout.IsVisible;
			SummaryTowHitchLayout.IsVisible = TowHitchLayout.IsVisible;
			TrackSpacingLayout.IsVisible = TrackSpacingLayout.IsVisible;
		}
		/// <summary>
		/// ShowQuitAlert calls this once the user confirms the prompt; it leaves the setup by
		/// navigating to the root page.
		/// </summary>
		public void PositiveButtonClicked()
		{
			NavigateToRootPage();

		}

		/* On Hardware back button is pressed */
		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the press as handled, so the hardware button never pops the
			// page by itself; leaving happens only through the prompt. If the binding context is
			// not a VehicleCreationViewModel, or IsAllowBackPress is false, the press is ignored
			// with no feedback.
			if (BindingContext is VehicleCreationViewModel viewModel && viewModel.IsAllowBackPress)
			{
				ShifterApp.Helpers.ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Hardware back button is pressed ");
				// ShowQuitAlert is async void, so this call returns at its first await, and the
				// method returns true before the user answers.
				ShowQuitAlert();
			}
			return true;

		}
		public async void ShowQuitAlert()
		{
			// Only a true result leads away from the page; any other answer leaves the user on the
			// setup screen. The alert is shown with a null title, and ok and cancel as the button
			// texts. Because the method is async void, an exception thrown after the await cannot
			// be caught by OnBackButtonPressed.
			if (await AlertUtil.Instance.DisplayAlert(null, ResourceLoader.Instance["quit_vehicle_setup"], ok, cancel))
			{
				PositiveButtonClicked();
			}
		}

    }
}
