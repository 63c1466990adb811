/*
 * Lists devices found over Bluetooth through a DeviceListPageViewModel created in the constructor.
 * Each time the page becomes the top of App.PageStack, it registers its callbacks with the
 * Bluetooth and connection services and refreshes the list. Bluetooth on or off refreshes the
 * list, a search state change merges found devices into the master list, and a successful
 * connection opens DeviceDetailsPage for the selected device.
 */
using Shifter.DependencyInterface;
using Shifter.ViewModels;
using ShifterApp.Helpers;

namespace Shifter.Views;

public partial class DeviceListPage : TBBasePage
{
    public DeviceListPage()
    {
        InitializeComponent();
        BindingContext = new DeviceListPageViewModel();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // OnAppearing can fire while another page is on top of App.PageStack; only the top page
        // takes the shared service callbacks.
        if (App.PageStack.Peek().Equals(this))
        {
            PageBroughtToTop();
        }
    }

    public override void PageBroughtToTop()
    {
        // These three delegates are set again on every return to the top, so the services call
        // back into this page once it is active again.
        ServiceHelper.GetService<IBluetoothManager>().SetBluetoothStateDelegate(new Action<bool>(BluetoothStateChanged));
        ServiceHelper.GetService<IBluetoothManager>().SetBluetoothSearchDelegate(new Action<SearchState>(BluetoothSearchStateChanged));
        ServiceHelper.GetService<IConnection>().SetConnectionStateDelegate(new Action<bool>(ConnectionStateChanged));
        (BindingContext as DeviceListPageViewModel)?.RefreshDevicesList();
    }

    public override void PagePoppedFromStack()
    {
    }

    private void BluetoothStateChanged(bool isBluetoothOn)
    {
        (BindingContext as DeviceListPageViewModel)?.RefreshDevicesList();
    }

    private void BluetoothSearchStateChanged(SearchState searchState)
    {
        (BindingContext as DeviceListPageViewModel)?.UpdateDeviceFoundListInMasterList();
    }

    /// <summary>
    /// A connected device opens its details page; either way the selection is cleared so the
    /// same device can be chosen again.
    /// </summary>
    private async void ConnectionStateChanged(bool isConnected)
    {
        var viewModel = BindingContext as DeviceListPageViewModel;
        // The device is captured before SelectedDevice is cleared below, otherwise the navigation
        // would have no device to open.
        var device = viewModel.SelectedDevice;
        DismissProgress();
        viewModel.SelectedDevice = null;
        if (isConnected && device != null)
        {
            await Navigation.PushAsync(new DeviceDetailsPage(device));
        }
    }
}
