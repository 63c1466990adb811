/*
 * Decides where the app goes from its launch page by checking storage permission.
 * CheckStoragePermission chooses which permission type to check from the device's major OS
 * version. When the permission is granted, MoveToNextPage replaces the app's main page. Otherwise
 * it either requests the permission or shows a toast and opens the settings screen.
 */
using Shifter.Util;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using ShifterApp.Platforms.Android.Helpers;

namespace Shifter.Views;

public partial class LaunchPage : TBBasePage
{
	public LaunchPage()
	{
        InitializeComponent();
	}
    public override void PageBroughtToTop()
    {

    }
    public async void CheckStoragePermission()
    {
        PermissionStatus status = PermissionStatus.Unknown;
        // Major version 13 or later checks StoragePermission, and anything lower checks
        // ReadWriteStoragePermission; for example, version 12.1 takes the else branch.
        if (DeviceInfo.Current.Version.Major >= 13) {
            status = await Permissions.CheckStatusAsync<StoragePermission>();
            if (status == PermissionStatus.Granted)
            {
                MoveToNextPage();
            }
            else
            {
                // When a rationale should be shown, the system prompt is requested; otherwise the
                // user is sent to settings to grant it by hand.
                if (Permissions.ShouldShowRationale<StoragePermission>())
                {
                    status = await Permissions.RequestAsync<StoragePermission>();
                }
                else
                {
                    AlertUtil.Instance.ShowToast($"Storage permission is denied. Go to settings to enable Storage permission.");
                    PermissionsHelper.OpenSettingsScreen(Platform.CurrentActivity);
                }
            }
        }
        else
        {
            status = await Permissions.CheckStatusAsync<ReadWriteStoragePermission>();
            if (status == PermissionStatus.Granted)
            {
                MoveToNextPage();
            }
            else
            {
                if (Permissions.ShouldShowRationale<ReadWriteStoragePermission>())
                {
                    status = await Permissions.RequestAsync<ReadWriteStoragePermission>();
                }
                else
                {
                    AlertUtil.Instance.ShowToast($"Storage permission is denied. Go to settings to enable Storage permission.");
                    PermissionsHelper.OpenSettingsScreen(Platform.CurrentActivity);
                }
            }
        }
    }

    private void MoveToNextPage()
    {
        // The flag defaults to false, so a first run with no stored value lands on EULAPage.
        if (PreferenceManager.GetBoolean("AcceptedEULA", false))
        {
            Application.Current.MainPage = new LandingPage();
        }
        else
        {
            Application.Current.MainPage = new EULAPage();
        }
    }

    public override void PagePoppedFromStack()
    {

    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Each appearance forwards to PageBroughtToTop, whose body is empty on this page.
        PageBroughtToTop();
    }
}
