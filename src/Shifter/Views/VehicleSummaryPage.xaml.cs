/*
 * Code-behind for a page that summarises one vehicle and lets the user edit or delete it. Each
 * time the page comes to the top of the app's page stack, it checks that the device is still
 * usable and re-reads the vehicle. It then fills the view model and shows the antenna distance and
 * hitch rows that suit the vehicle type. Deleting asks for confirmation, reports the result
 * through the supplied progress delegate and then goes back.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Shifter.DependencyInterface;
using Shifter.Database.Model;
using Shifter.Models;
using Shifter.ViewModels;
using Shifter.Util;
using ShifterApp.Translation;
using ShifterApp.Helpers;
using System;
namespace Shifter.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class VehicleSummaryPage : TBBasePage
{
    public static string TAG = "VehicleSummaryPage";

    /// <summary>
    /// Used for the connection check in PageBroughtToTop and passed on to the edit page; null sends
    /// the user to the root page.
    /// </summary>
    private DeviceModel ConnectedDevice;

    /// <summary>
    /// Replaced with the database copy each time the page is brought to the top, so edit and delete
    /// work on the latest record.
    /// </summary>
    private Vehicle vehicle;

    /// <summary>
    /// Called through DynamicInvoke with a ProgressType, a ProgressState and a message string, so
    /// its signature must take those three arguments in that order or the call throws.
    /// </summary>
    private Delegate ProgressDelegate;

    public VehicleSummaryPage(Vehicle vehicle, DeviceModel connectedDevice, Delegate progressDelegate)
	{
		InitializeComponent();
        
		this.vehicle = vehicle;
        ConnectedDevice = connectedDevice;
        this.ProgressDelegate = progressDelegate;
    }


    /// <summary>
    /// Pushes the creation page on top of this one; when the user comes back, OnAppearing runs
    /// again and the summary reloads the edited vehicle.
    /// </summary>
    private async void EditBtnClicked(object sender, EventArgs e)
    {
        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Edit Vehicle button is pressed");
        await Navigation.PushAsync(new VehicleCreationPage(vehicle, ConnectedDevice));
    }

     /// <summary>
     /// Deletes only after the user picks the positive button of the localized confirmation; any
     /// other answer leaves the vehicle and the page as they are.
     /// </summary>
     private async void DeleteBtnClicked(object sender, EventArgs e)
     {
         ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Deleted Vehicle button is pressed");
         string Title = ResourceLoader.Instance["confirmation"];
         string Message = ResourceLoader.Instance["delete_confirmation"];
         string Pos = ResourceLoader.Instance["yes"];
         string Neg = ResourceLoader.Instance["no"];
         bool answer = await AlertUtil.Instance.DisplayAlert(Title, Message, Pos, Neg);

         if (answer == true)
             PositiveButtonClicked();
         else
             return;
     }
    private void CancelBtnClicked(object sender, EventArgs e)
    {
        NavigateToBack();
    }

    /// <summary>
    /// The refresh runs only when this page is the top entry of App.PageStack, so appearing beneath
    /// another page does not reload the vehicle or redraw the rows.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (App.PageStack.Peek().Equals(this))
        {
            PageBroughtToTop();
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

    }
    public override void PageBroughtToTop()
    {
        // A missing device, or a Bluetooth device while Bluetooth is off, pops to the root page
        // and returns before the view model is touched.
        if ((ConnectedDevice == null) || (ConnectedDevice.DeviceType == DeviceType.BLUETOOTH_DEVICE && !ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn()))
        {
            NavigateToRootPage();
            return;
        }

       // The as cast gives null when BindingContext is not a VehicleSummaryViewModel; the update
       // and all layout work below are then skipped.
       VehicleSummaryViewModel? viewModel = BindingContext as VehicleSummaryViewModel;

        // The view model gets this page's vehicle, read again from the database so that an edit
        // saved meanwhile shows, before NewVehicle and NewVehicleModel are read below.
        this.vehicle = (Vehicle)vehicle.Get(vehicle.Id) ?? vehicle;
        viewModel?.UpdateVehicle(this.vehicle);

        if(viewModel != null)
        {
            // The reference point depends on both the vehicle model type and the vehicle's subtype
            // id, so two vehicles of one type can show different distances.
            AntennaReferencePoint antennaReferencePoint = VehicleUtil.GetAntennaReferencePoint(viewModel.NewVehicleModel.Type,
                viewModel.NewVehicle.GetVehicleSubTypeId());

            // Each case pairs a localized label with the matching distance field; a reference
            // point not listed here leaves the label and AxleValue as they were.
            switch(antennaReferencePoint)
            {
                case AntennaReferencePoint.FRONT_AXLE:
                    AxleLabel.Text = ResourceLoader.Instance["front_axel_to_antenna"];
                    viewModel.AxleValue = viewModel.NewVehicle.FrontAxleToAntenna;
                    break;
                case AntennaReferencePoint.CENTER_OF_ROTATION:
                    AxleLabel.Text = ResourceLoader.Instance["antenna_to_center_of_rotation"];
                    viewModel.AxleValue = viewModel.NewVehicle.CenterOfRotation;
                    break;
                case AntennaReferencePoint.REAR_AXLE:
                    AxleLabel.Text = ResourceLoader.Instance["rear_axel_to_antenna"];
                    viewModel.AxleValue = viewModel.NewVehicle.RearAxleToAntenna;
                    break;
            }

            // Called after AxleValue is set, so one refresh updates both the distance row and the
            // hitch rows.
            this.SetVehicleMeasurements(viewModel.NewVehicleModel.Type);
        }
    }

    /// <summary>
    /// A null type, OTHER or any unlisted type changes no visibility, so the rows keep whatever
    /// state they already had. Combine, harvester and swather/windrower share one setup: a
    /// three-point row labelled as a front axle attachment point, with the other rows hidden.
    /// </summary>
    private void SetVehicleMeasurements(VehicleType? type)
    {
        switch (type)
        {
            case VehicleType.OTHER:
                break;
            case VehicleType.COMBINE:
                this.SummaryThreePointHitchLayout.IsVisible = true;
                this.SummaryThreePointHitchLabel.Text = ResourceLoader.Instance["front_axel_attachment_point"];

                this.SummaryTowHitchLayout.IsVisible = false;
                this.SummaryTrackSpacingLayout.IsVisible = false;
                break;
            case VehicleType.FLOATER:
                this.SummaryTowHitchLayout.IsVisible = false;
                this.SummaryThreePointHitchLayout.IsVisible = false;
                this.SummaryTrackSpacingLayout.IsVisible = false;
                break;
            case VehicleType.HARVESTER:
                this.SummaryThreePointHitchLayout.IsVisible = true;
                this.SummaryThreePointHitchLabel.Text = ResourceLoader.Instance["front_axel_attachment_point"];

                this.SummaryTowHitchLayout.IsVisible = false;
                this.SummaryTrackSpacingLayout.IsVisible = false;
                break;
            case VehicleType.SPRAYER:
                // Sprayer shows the three-point row but sets no label text, so that row keeps the
                // text it already had.
                this.SummaryTowHitchLayout.IsVisible = false;
                this.SummaryThreePointHitchLayout.IsVisible = true;
                this.SummaryTrackSpacingLayout.IsVisible = false;
                break;
            case VehicleType.SWATHER_WINDROWER:
                this.SummaryThreePointHitchLayout.IsVisible = true;
                this.SummaryThreePointHitchLabel.Text = ResourceLoader.Instance["front_axel_attachment_point"];

                this.SummaryTowHitchLayout.IsVisible = false;
                this.SummaryTrackSpacingLayout.IsVisible = false;
                break;
            case VehicleType.TRACTOR_2WD_MFWD:
                this.SummaryTowHitchLayout.IsVisible = true;
                this.SummaryTowHitchLabel.Text = ResourceLoader.Instance["rear_axle_tow_hitch"];

                this.SummaryThreePointHitchLayout.IsVisible = true;
                this.SummaryThreePointHitchLabel.Text = ResourceLoader.Instance["rear_axle_hitch"];

                this.SummaryTrackSpacingLayout.IsVisible = false;
                break;
            case VehicleType.TRACTOR_4WD:
                this.SummaryTowHitchLayout.IsVisible = true;
                this.SummaryTowHitchLabel.Text = ResourceLoader.Instance["front_axle_tow_hitch"];

                this.SummaryThreePointHitchLayout.IsVisible = true;
                this.SummaryThreePointHitchLabel.Text = ResourceLoader.Instance["front_axle_hitch"];

                this.SummaryTrackSpacingLayout.IsVisible = false;
                break;
            case VehicleType.TRACTOR_TRACKED:
                this.SummaryTowHitchLayout.IsVisible = true;
                this.SummaryTowHitchLabel.Text = ResourceLoader.Instance["center_tow_hitch"];

                this.SummaryThreePointHitchLayout.IsVisible = true;
                this.SummaryThreePointHitchLabel.Text = ResourceLoader.Instance["center_hitch"];

                this.SummaryTrackSpacingLayout.IsVisible = false;
                break;
            case VehicleType.TRUCK:
                this.SummaryTrackSpacingLayout.IsVisible = false;
                this.SummaryTowHitchLayout.IsVisible = false;
                this.SummaryThreePointHitchLayout.IsVisible = false;
                break;
            // Drainage machines are the only type here that show the track spacing row.
            case VehicleType.DRAINAGE_MACHINE:
                this.SummaryTrackSpacingLayout.IsVisible = true;

                this.SummaryTowHitchLayout.IsVisible = false;
                this.SummaryThreePointHitchLayout.IsVisible = false;
                break;
            case VehicleType.RICE_TRANSPLANTER:
                this.SummaryTrackSpacingLayout.IsVisible = false;

                this.SummaryTowHitchLayout.IsVisible = false;
                this.SummaryThreePointHitchLayout.IsVisible = true;
                this.SummaryThreePointHitchLabel.Text = ResourceLoader.Instance["rear_axle_hitch"];
                break;
        }
    }

    public override void PagePoppedFromStack()
    {
    }

    /// <summary>
    /// Nothing happens on an empty navigation stack; otherwise the pop is queued on the main thread
    /// and this method returns before it finishes.
    /// </summary>
    private void NavigateToBack()
    {
        if (Navigation.NavigationStack.Count > 0)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {

                await Navigation.PopAsync();
            });
        }
    }
    /// <summary>
    /// Same guard and main-thread queuing as NavigateToBack, but clears every page above the root.
    /// </summary>
    private void NavigateToRootPage()
    {
        if (Navigation.NavigationStack.Count > 0)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {

                await Navigation.PopToRootAsync();
            });

        }
    }

    /// <summary>
    /// Returns to the previous page whether or not the delete succeeded.
    /// </summary>
    public void PositiveButtonClicked()
    {
       
        bool success = vehicle.DeleteVehicle();

        string title = ResourceLoader.Instance["confirmation"];
        string ok = ResourceLoader.Instance["Ok"];
        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + $"Vehicle Deleted Result " + success.ToString());

        // The snackbar result is reported only while the page is bound to a
        // VehicleSummaryViewModel, and only if a progress delegate was supplied.
        if (BindingContext is VehicleSummaryViewModel)
        {
            if (success)
            {
                ProgressDelegate?.DynamicInvoke(ProgressType.SNACKBAR, ProgressState.SUCCESS, ResourceLoader.Instance["delete_success"]);
            }
            else
            {
                ProgressDelegate?.DynamicInvoke(ProgressType.SNACKBAR, ProgressState.FAILURE, ResourceLoader.Instance["delete_failed"]);
            }
        }
        NavigateToBack();
    }
}
