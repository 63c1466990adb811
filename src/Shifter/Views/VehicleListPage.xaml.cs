/*
 * Shows the vehicles for the connected controller and forwards that DeviceModel to every page it
 * opens. Reaching the top of App.PageStack calls the view model's PageAppearing and then
 * UpdateVehicleList. Disappearing calls PageDisappearing. The button handlers open creation or
 * summary, or send the selected profile.
 */
using Shifter.Models;
using Shifter.ViewModels;

namespace Shifter.Views;

public partial class VehicleListPage : TBBasePage
{
    /// <summary>
    /// This is set once in the constructor and passed unchanged to the creation and summary pages.
    /// </summary>
    private DeviceModel ConnectedDevice;

    public VehicleListPage(DeviceModel connectedDevice)
    {
        InitializeComponent();
        ConnectedDevice = connectedDevice;
    }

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
        (BindingContext as VehicleListPageViewModel)?.PageDisappearing();
    }

    public override void PageBroughtToTop()
    {
        var viewModel = BindingContext as VehicleListPageViewModel;
        viewModel?.PageAppearing();
        viewModel?.UpdateVehicleList();
    }

    public override void PagePoppedFromStack()
    {
    }

    private async void AddVehicleClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new VehicleCreationPage(ConnectedDevice));
    }

    private async void VehicleSummaryClicked(object sender, EventArgs e)
    {
        // Without a bound VehicleListPageViewModel or a selected vehicle the click does nothing.
        if (BindingContext is VehicleListPageViewModel viewModel && viewModel.SelectedVehicle != null)
        {
            // The summary page receives the view model's progressDelegate along with the vehicle
            // and device.
            await Navigation.PushAsync(new VehicleSummaryPage(viewModel.SelectedVehicle, ConnectedDevice, viewModel.progressDelegate));
        }
    }

    /// <summary>
    /// Sends the selected vehicle to the controller; the view model reports the result.
    /// </summary>
    private void SelectVehicleClicked(object sender, EventArgs e)
    {
        (BindingContext as VehicleListPageViewModel)?.SetAutopilotProfile();
    }
}
