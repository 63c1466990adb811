/*
 * Shows details for one connected device and turns taps on an action list into navigation to pages
 * for licenses, updates, remote control, autopilot configuration and vehicles. The IsWaiting flag
 * blocks further actions once one starts. It is cleared when the page comes back to the top of
 * App.PageStack through PageBroughtToTop, or by the branches that show an alert or toast instead
 * of navigating. PageBroughtToTop also resets the view model, sends info and option requests
 * through APPacketParser and adds an info toolbar item. Incoming TSIP packets go to the view
 * model's decoder, and popping the page clears the selected device and disconnects Bluetooth.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Shifter.DependencyInterface;
using Shifter.FormsExtension;
using Shifter.Models;
using Shifter.Parser;
using Shifter.Tsip;
using Shifter.Util;
using Shifter.ViewModels;
using ShifterApp.Helpers;
using ShifterApp.Translation;

namespace Shifter.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DeviceDetailsPage : TBBasePage, TSIPCodec.ITSIPHandler
{
    /// <summary>
    /// Created only once by InitActionbarMenu and reused each time the page returns to the top.
    /// </summary>
    private ToolbarItem infoItem;
    /// <summary>
    /// Set to true when an action starts, so repeated taps are ignored until PageBroughtToTop or a
    /// non-navigating branch clears it.
    /// </summary>
    private bool IsWaiting = false;
    private DeviceModel ConnectedDevice;

    public DeviceDetailsPage(DeviceModel connectedDevice)
    {
        InitializeComponent();
        ConnectedDevice = connectedDevice;
        ActionLayout.IsVisible = true;
    }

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

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Refresh only when this page is the top entry of App.PageStack, so another page appearing
        // above it does not re-run the setup.
        if (App.PageStack.Peek().Equals(this))
        {
            PageBroughtToTop();
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        (BindingContext as DeviceDetailsPageViewModel)?.PageDisappearing();
    }

    /// <summary>
    /// Empty strings are the defaults, but navigation only happens when the binding context is a
    /// DeviceDetailsPageViewModel.
    /// </summary>
    private async void LicensesBtn_Clicked()
    {
        if (IsWaiting)
        {
            return;
        }

        IsWaiting = true;
        var viewModel = BindingContext as DeviceDetailsPageViewModel;
        var hardwareModel = "";
        var deviceSerialNumber = "";
        var firmWareVersion = "";
        if (viewModel != null)
        {
            hardwareModel = viewModel.HardwareModel;
            deviceSerialNumber = viewModel.DeviceSerialNumber;
            firmWareVersion = viewModel.FWVersion;
            await Navigation.PushAsync(new LicensesPage(ConnectedDevice, hardwareModel, deviceSerialNumber, firmWareVersion));
        }
    }

    private async void UpdateBtn_Clicked()
    {
        if (IsWaiting)
        {
            return;
        }

        IsWaiting = true;

        var hardwareModel = "";
        var deviceSerialNumber = "";
        var firmWareVersion = "";
        // Left unassigned here because it is read only inside the view-model branch where it is
        // set.
        HardwareInfo hardwareInfo;
        var viewModel = BindingContext as DeviceDetailsPageViewModel;
        if (viewModel != null)
        {
            hardwareModel = viewModel.HardwareModel;
            deviceSerialNumber = viewModel.DeviceSerialNumber;
            firmWareVersion = viewModel.FWVersion;
            hardwareInfo = viewModel.HardwareInfo;
            await Navigation.PushAsync(new UpdatePage(ConnectedDevice, hardwareModel, deviceSerialNumber, firmWareVersion, hardwareInfo));
        }
    }

    private async void AgRemoteBtn_Clicked()
    {
        if (IsWaiting)
        {
            return;
        }

        IsWaiting = true;
        await Navigation.PushAsync(new RDIPage(ConnectedDevice));
    }

    private async void Vehicle_Clicked()
    {
        if (IsWaiting)
        {
            return;
        }

        IsWaiting = true;

        var viewModel = BindingContext as DeviceDetailsPageViewModel;
        if (viewModel != null)
        {
            // PageBroughtToTop sets this availability to false each time the page comes to the
            // top.
            if (viewModel.IsAPAvailable())
            {
                // The preference defaults to "NotStarted"; only the exact value "Running" blocks
                // the vehicle list, and any other value proceeds.
                var workStatus = PreferenceManager.GetString(Constants.DatabaseInitWorkerCalled, "NotStarted");
                if (workStatus.Equals("Running"))
                {
                    // Cleared because no page is pushed in this branch, so nothing else would
                    // reset the flag.
                    IsWaiting = false;
                    AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["warning"],
                        ResourceLoader.Instance["vehicle_db_creation_progress"],
                        ResourceLoader.Instance["Ok"]);
                    return;
                }

                await Navigation.PushAsync(new VehicleListPage(ConnectedDevice));
            }
            else
            {
                AlertUtil.Instance.ShowToast(ResourceLoader.Instance["feature_not_available"]);
                IsWaiting = false;
            }
        }
    }

    private async void AutoPilotBtn_Clicked()
    {
        if (IsWaiting)
        {
            return;
        }

        IsWaiting = true;

        var hardwareModel = "";
        var deviceSerialNumber = "";
        var firmWareVersion = "";
        var viewModel = BindingContext as DeviceDetailsPageViewModel;
        if (viewModel != null)
        {
            hardwareModel = viewModel.HardwareModel;
            deviceSerialNumber = viewModel.DeviceSerialNumber;
            firmWareVersion = viewModel.FWVersion;
            if (viewModel.IsAPAvailable())
            {
                await Navigation.PushAsync(new APConfigPage(ConnectedDevice, hardwareModel, deviceSerialNumber, firmWareVersion));
            }
            else
            {
                AlertUtil.Instance.ShowToast(ResourceLoader.Instance["feature_not_available"]);
                // Cleared because only the toast is shown and the page stays on top.
                IsWaiting = false;
            }
        }
    }

    private void ActionsListView_ItemSelected(object sender, SelectedItemChangedEventArgs args)
    {
        // Also drops the null selection caused by the deselect at the end, which raises
        // ItemSelected again.
        if (args.SelectedItem is not DeviceDetailActionModel action)
        {
            return;
        }


        // Ids 1 to 5 map to the actions; any other id does nothing but is still deselected.
        switch (action.Id)
        {
            case 1:
                // These handlers are async void and not awaited, so the switch continues at their
                // first await and the deselect runs before navigation finishes.
                LicensesBtn_Clicked();
                break;
            case 2:
                UpdateBtn_Clicked();
                break;
            case 3:
                AgRemoteBtn_Clicked();
                break;
            case 4:
                AutoPilotBtn_Clicked();
                break;
            case 5:
                Vehicle_Clicked();
                break;
        }

        //deselect colour after tap
        ActionsListView.SelectedItem = null;
    }

    public override void PageBroughtToTop()
    {
        (BindingContext as DeviceDetailsPageViewModel)?.PageAppearing();

        // The rest of this method uses the view model without a null check, so it expects the
        // binding context to be a DeviceDetailsPageViewModel.
        var deviceDetailsViewModel = BindingContext as DeviceDetailsPageViewModel;
        deviceDetailsViewModel.SetDeviceInfo(ConnectedDevice);
        // Availability is reset to false before new info and option requests are sent through
        // APPacketParser.
        deviceDetailsViewModel.SetAPAvailable(false);
        APPacketParser.Instance.GetInfo();
        APPacketParser.Instance.GetOptions();

        // With no device, or a Bluetooth device while Bluetooth is off, the page returns to root before
        // IsWaiting is cleared or the toolbar item is added.
        if (ConnectedDevice == null || (ConnectedDevice.DeviceType == DeviceType.BLUETOOTH_DEVICE && !ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn()))
        {
            NavigateToRootPage();
            return;
        }

        IsWaiting = false;

        UpdateToolbarItem();

        // Only on iOS is a progress indicator shown with the "please_wait" text.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            ShowProgress(ResourceLoader.Instance["please_wait"], false);
        }
    }

    private void UpdateToolbarItem()
    {
        InitActionbarMenu();
        // The Contains check stops a second copy of the item when the page comes to the top again.
        if (!ToolbarItems.Contains(infoItem))
        {
            ToolbarItems.Add(infoItem);
        }
    }

    private void InitActionbarMenu()
    {
        // Returning early keeps a single item and a single Clicked handler.
        if (null != infoItem)
        {
            return;
        }

        infoItem = new ToolbarItem()
        {
            IconImageSource = ImageSource.FromFile("info_icon.png"),
            Text = "InfoIcon"
        };

        DeviceDetailsPageViewModel viewModel = BindingContext as DeviceDetailsPageViewModel;
        // The handler is attached only if the view model exists on first creation; IsAPAvailable
        // is read at each click, not at attach time.
        if (viewModel != null)
        {
            infoItem.Clicked += async (sender, e) =>
            {
                await Navigation.PushAsync(new DeviceInfoPage(ConnectedDevice, viewModel.IsAPAvailable()));
            };
        }
    }

    public override void PagePoppedFromStack()
    {
        // The selected device is cleared first, then the Bluetooth device is disconnected.
        ServiceHelper.GetService<IConnection>().SetSelectedDevice(null);
        ServiceHelper.GetService<IBluetoothManager>().DisconnectDevice();
    }

    public void ProcessReceivedPacket(TSIPPacket packet)
    {
        (BindingContext as DeviceDetailsPageViewModel)?.DecodeTSIPResponse(packet);
        ServiceHelper.GetService<IFileLogger>().LogAndFlush("'vhjhgghj" + packet);
    }
}
