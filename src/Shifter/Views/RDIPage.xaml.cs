using System.ComponentModel;

using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.Graphics;

using Shifter.Controls;
using Shifter.ViewModels;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Parser;

using ShifterApp.Translation;
using ShifterApp.Helpers;

namespace Shifter.Views;

public partial class RDIPage : TBBasePage
{
    private Animation CursorAnimation;
    private DeviceModel ConnectedDevice;

    public RDIPage(DeviceModel connectedDevice)
    {
        ConnectedDevice = connectedDevice;
        InitializeComponent();

        CursorAnimation = new Animation(v =>
        {
            if (v >= 0.5)
                CursorView.Opacity = 2 * (1 - v);
            else
                CursorView.Opacity = 2 * v;
        });

        #if ANDROID
        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            ServiceHelper.GetService<ICommonUtil>().SetScreenOrientation(true);
        #endif
    }

    #region Events
    void Handle_KeyPressed(object sender, KeyEventArgs e)
    {
        const string escape = "Escape";

        if (e.Key.Equals(escape))
        {
        }
    }

    #endregion Events

    void NavigateToRootPage()
    {
        if (Navigation.NavigationStack.Count > 0)
        {
            MainThread.BeginInvokeOnMainThread(async () => await Navigation.PopToRootAsync());
        }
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
        var devType = ConnectedDevice != null ? ConnectedDevice.DeviceType : DeviceType.UNKNOWN_DEVICE;

        #if ANDROID
        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            ServiceHelper.GetService<ICommonUtil>().SetScreenOrientation(true);
        #endif

        if ((DeviceType.BLUETOOTH_DEVICE == devType) && (!ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn()))
        {
            NavigateToRootPage();
        }
        else
        {
            ShowProgress(ResourceLoader.Instance["waiting_for_response"]);

            // Re-register screen update notificatoin
            // Turn for RDI screen log
            AgRemotePacketParser.Instance.UnlockRDI(true, devType);

            var vm = BindingContext as RDIPageViewModel;
            this.AbortAnimation("CursorAnimation");

            if (vm != null && vm.IsCursorVisible)
            {
                if ((vm.GetCursorMode() == (byte)AgRemotePacketParser.CursorMode.Blink) || (vm.GetCursorMode() == 0x03))
                {
                    CursorAnimation.Commit(this, "CursorAnimation", 16, 600, Easing.Linear, (v, c) =>
                        CursorView.Opacity = 0,
                        () => true);
                }
            }
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        if (ConnectedDevice != null)
        {
            AgRemotePacketParser.Instance.UnlockRDI(false, ConnectedDevice.DeviceType);
        }

        #if ANDROID
        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            ServiceHelper.GetService<ICommonUtil>().SetScreenOrientation(false);
        #endif

        this.AbortAnimation("CursorAnimation");
    }

    void CursorView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        var viewModel = BindingContext as RDIPageViewModel;
        if ((viewModel != null) && (LabelOne != null) && (LabelTwo != null) && !string.IsNullOrEmpty(LabelTwo.Text))
        {
            var cursorLine = viewModel.GetCursorLine();

            // Set cursor position
            var xPos = (cursorLine == 0)   ? LabelOne.X : LabelTwo.X;
            var yPos = ((cursorLine == 0)) ? LabelOne.Y : LabelTwo.Y;
            LabelTwo.VerticalTextAlignment = TextAlignment.Center;

            var blockCursor = (viewModel.GetCursorMode() == (byte)AgRemotePacketParser.CursorMode.Blink);

            // adjust underline cursor position to match distance below text as well as slightly less than height of text
            if (blockCursor)
            {
                yPos += (LabelOne.Height / 2) - (LabelOne.FontSize / 2);
            }
            else
            {
                yPos += (LabelOne.Height / 2) + (LabelOne.FontSize / 2);
            }

            var cursorHeight = (blockCursor) ? LabelOne.FontSize : 3;

            var cursorX = LabelTwo.Width / LabelTwo.Text.Length;
            viewModel.UpdateBlockCursorWidth(cursorX);
            AbsoluteLayout.SetLayoutBounds(CursorView, new Rect(xPos, yPos, (int)cursorX, cursorHeight));
        }

        if (e.PropertyName.Equals(BoxView.IsVisibleProperty.PropertyName))
        {
            this.AbortAnimation("CursorAnimation");
            if (viewModel != null && viewModel.IsCursorVisible)
            {
                if ((viewModel.GetCursorMode() == (byte)AgRemotePacketParser.CursorMode.Blink) || (viewModel.GetCursorMode() == 0x03))
                {
                    CursorAnimation.Commit(this, "CursorAnimation", 16, 600, Easing.Linear, (v, c) =>
                        CursorView.Opacity = 0,
                        () => true);
                }
            }
        }
    }

    void RootStackLayout_SizeChanged(System.Object sender, System.EventArgs e)
    {
        double escWidth = EscButton.Width;
        double leftKeyWidth = LeftButton.Width;
        double displayWidth = DisplayContentLayout.Width;
                
        double totalWidth = RootStackLayout.Width;

        if (totalWidth < escWidth + displayWidth + leftKeyWidth)
        {
            DisplayContentLayout.WidthRequest = totalWidth - (escWidth + leftKeyWidth);
        }
    }

    public override void PagePoppedFromStack()
    {
        // Doing nothing
    }
}
