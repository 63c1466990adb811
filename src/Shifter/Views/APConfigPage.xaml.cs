using ShifterApp;
using ShifterApp.Helpers;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Util;
using System;
using Shifter.ViewModels;
using ShifterApp.Translation;
#if (ANDROID)
#endif
using Microsoft.Maui.Devices;
using Device = Microsoft.Maui.Controls.Device;

#if __ANDROID__
using Android.Net;
using Microsoft.Maui.ApplicationModel;
#endif

namespace Shifter.Views;

public partial class APConfigPage : TBBasePage
{
    private DeviceModel ConnectedDevice;
    private string HardwareModel = "";
    private string DeviceSerialNumber = "";
    private string FWVersion = "";

    private ToolbarItem Calibrate;

    public APConfigPage(DeviceModel connectedDevice, string hardwareModel, string deviceSerialNumber, string fwVersion)
    {
        InitializeComponent();
        ConnectedDevice = connectedDevice;
        HardwareModel = hardwareModel;
        DeviceSerialNumber = deviceSerialNumber;
        FWVersion = fwVersion;

        NameEntry.ActionLabel = ResourceLoader.Instance["get"];
        NameEntry.EnterKeyAction = (args) => (BindingContext as APConfigPageViewModel)?.GetTap();
        ValueEntry.ActionLabel = ResourceLoader.Instance["set"];
        ValueEntry.EnterKeyAction = (args) => (BindingContext as APConfigPageViewModel)?.SetTap();

        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            Calibrate = new ToolbarItem()
            {
                Text = "Calibrate",
                IconImageSource = "calibrate.png"
            };
            ToolbarItems.Add(Calibrate);
            Calibrate.Clicked += (sender, e) => CalibrateClicked();
            UploadVDBButton.IsVisible = true;
        }
    }

    async void CalibrateClicked()
    {
        await Navigation.PushAsync(new AutocalPage(ConnectedDevice, HardwareModel, DeviceSerialNumber, FWVersion));
    }

    private void NavigateToRootPage()
    {
        if (Navigation.NavigationStack.Count > 0)
        {
            Device.BeginInvokeOnMainThread(async () => await Navigation.PopToRootAsync());
        }
    }

    private void ValueEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (App.PageStack.Peek().Equals(this))
        {
            PageBroughtToTop();
        }
    }

    public override void PageBroughtToTop()
    {
        if (ConnectedDevice == null
            || (ConnectedDevice.DeviceType == DeviceType.BLUETOOTH_DEVICE
            && !ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn()))
        {
            NavigateToRootPage();
        }
        else
        {
            if (BindingContext is APConfigPageViewModel viewModel)
            {
                viewModel.Calibrate = TabsFontIconSymbols.Calibrate;
                viewModel?.PageAppearing();
                viewModel.SetData(HardwareModel, DeviceSerialNumber, FWVersion);
            }
        }
    }


    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        (BindingContext as APConfigPageViewModel)?.PageDisappearing();
    }

    public override void PagePoppedFromStack()
    {
    }
}
