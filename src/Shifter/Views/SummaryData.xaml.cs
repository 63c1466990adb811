/*
 * Shows summary data for a connected device. The constructor stores the device details, shows a
 * loading indicator and wraps SummaryDataListChanged in a delegate. When the page appears and is
 * the top entry of App.PageStack, it registers that delegate with the SummaryDataPacketParser
 * singleton, initializes the parser and takes its current values. It then either returns to the
 * root page, when there is no device or Bluetooth is off for a Bluetooth device, or passes the
 * hardware model, serial number and firmware version to the view model.
 */
using Shifter.DependencyInterface;

namespace Shifter.Views;
using Models;
using Parser;
using ShifterApp.Helpers;
using ShifterApp.Translation;
using ViewModels;
using Util;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SummaryData : TBBasePage
{
    DeviceModel? ConnectedDevice;
    string HardwareModel = "";
    string DeviceSerialNumber = "";
    string FWVersion = "";

    SummaryDataDelegate summaryDataDelegate;
    List<SummaryDataModel>? summaryDataList;

    public SummaryData(DeviceModel connectedDevice, string hardwareModel, string deviceSerialNumber,string fwVersion)
    {
        InitializeComponent();
        ConnectedDevice = connectedDevice;
        HardwareModel = hardwareModel;
        DeviceSerialNumber = deviceSerialNumber;
        FWVersion = fwVersion;
        ShowProgress(ResourceLoader.Instance["loading_summary_data"], false);

        // Created once, so the same delegate instance is registered each time the page comes back
        // to the top.
        summaryDataDelegate = new SummaryDataDelegate(SummaryDataListChanged);
    }

    void SummaryDataListChanged(List<SummaryDataModel> summaryDataModels)
    {
        // If BindingContext is unset or of another type, the update is silently dropped.
        SummaryDataViewModel? viewModel = BindingContext as SummaryDataViewModel;
        viewModel?.SummaryDataListChanged(summaryDataModels);
    }

    private void NavigateToRootPage()
    {
        if (Navigation.NavigationStack.Count > 0)
        {
            // The pop is queued on the main thread, so it runs after OnAppearing has returned.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopToRootAsync();
            }); ;
        }
    }
    
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Parser registration happens only while this page is the top entry of App.PageStack.
        if (App.PageStack.Peek().Equals(this))
        {
            PageBroughtToTop();
        }
        // The view model gets no device data in this branch.
        if ((ConnectedDevice == null) || (ConnectedDevice.DeviceType == DeviceType.BLUETOOTH_DEVICE && !ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn()))
        {
            NavigateToRootPage();
        }
        else
        {
            SummaryDataViewModel? model = BindingContext as SummaryDataViewModel;
            if (model != null)
            {
                model.SetData(HardwareModel, DeviceSerialNumber,FWVersion);
            }
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    public override void PageBroughtToTop()
    {
        // The delegate is registered before initialization, so parser list changes are forwarded
        // to the view model.
        SummaryDataPacketParser.Instance.SetSummaryDataDelegate(summaryDataDelegate);
        SummaryDataPacketParser.Instance.InitializeSummaryData();
        summaryDataList = SummaryDataPacketParser.Instance.GetSummaryDataValues();
    }

    public override void PagePoppedFromStack()
    {

    }

    private delegate void SummaryDataDelegate(List<SummaryDataModel> summaryDataModels);
}
