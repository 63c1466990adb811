/*
 * Displays details of the connected device and hands the autopilot flag and the device to the
 * page's view model. Each time it becomes the top of App.PageStack, it shows either the info list
 * or a disabled notice, then requests info and options from APPacketParser. It returns to the root
 * page if no device is set or a Bluetooth device's radio is off.
 */
using Shifter.ViewModels;
using Shifter.Util;
using Shifter.DependencyInterface;
using Shifter.Parser;
using Shifter.Tsip;
using static Shifter.Tsip.TSIPCodec;
using ShifterApp.Helpers;
using Shifter.Models;

namespace Shifter.Views;

public partial class DeviceInfoPage : TBBasePage, ITSIPHandler
{
  private DeviceModel? ConnectedDevice;
  private bool IsAutopilotEnabled;
  public DeviceInfoPage(DeviceModel? connectedDevice, bool isAutopilotEnabled)
	{
    InitializeComponent();
    ConnectedDevice = connectedDevice;
    var viewModel = BindingContext as DeviceInfoPageViewModel;

    if (viewModel != null)
    {
      viewModel.IsAutopilotEnabled = isAutopilotEnabled;
      viewModel.setConnectedDevice(ConnectedDevice);
    }
    
    IsAutopilotEnabled = isAutopilotEnabled; 
  }

  private void NavigateToRootPage()
  {
    if (Navigation.NavigationStack.Count > 0)
    {
      // Run the code on the main thread
      Device.BeginInvokeOnMainThread(async () =>
      {
        await Navigation.PopToRootAsync();
      });
    }
  }

  protected override void OnAppearing()
  {
    base.OnAppearing();
    // Refresh only when this page is the top of App.PageStack.
    if(App.PageStack.Peek().Equals(this))
    {
      PageBroughtToTop();
    }
  }

  protected override void OnDisappearing()
  {
    base.OnDisappearing();
    (BindingContext as DeviceInfoPageViewModel)?.PageDisappearing();

  }

  public override void PageBroughtToTop()
  {
    (BindingContext as DeviceInfoPageViewModel)?.PageAppearing();

    if(IsAutopilotEnabled == false)
    {
       InfoListView.IsVisible = false;
      AutoPilotDisabledLabel.IsVisible = true;
    }
    else
    {
      InfoListView.IsVisible = true;
      AutoPilotDisabledLabel.IsVisible = false;
    }


    APPacketParser.Instance.GetInfo();
    APPacketParser.Instance.GetOptions();

    // The info and options requests above are sent before this check, so they go out even when the
    // page then navigates away.
    if (ConnectedDevice == null || (ConnectedDevice.DeviceType == DeviceType.BLUETOOTH_DEVICE && !ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn()))
    {
      NavigateToRootPage();
      return;
    }
  }

  public override void PagePoppedFromStack()
  {
  }

    public void ProcessReceivedPacket(TSIPPacket packet)
    {
        (BindingContext as DeviceInfoPageViewModel)?.DecodeTSIPResponse(packet);
      // Each received packet is logged and flushed after the view model decodes it.
      ServiceHelper.GetService<IFileLogger>().LogAndFlush("'vhjhgghj" + packet);
    }
}
