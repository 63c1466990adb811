/*
 * Shows the licenses stored on a connected device as a grid of cards and installs new ones from a
 * license file, a QR image file, a live camera scan or the clipboard. LicensePacketParser shares
 * the page's LicensesList; each item it adds raises CollectionChanged, which appends cards at
 * once, and its download-complete callback redraws the whole list sorted. The filter and sort
 * pages call back through delegates that only store their choice and clear the grid; the redraw
 * waits until PageBroughtToTop runs again. The Active, Expired and Region tabs filter by end date
 * and license type in UpdateView, and a shared row and column cursor places the cards.
 */
using ShifterApp.Helpers;
using Shifter.Util;
using Shifter.Controls;
using System.Collections.ObjectModel;
using Shifter.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using Shifter.Models;
using Shifter.Parser;
using Shifter.DependencyInterface;
using ShifterApp.Translation;
using System.Collections.Specialized;
using Microsoft.Maui.ApplicationModel;

namespace Shifter.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LicensesPage : TBBasePage
{
    /// <summary>
    /// Null here, or a Bluetooth device while Bluetooth is off, makes PageBroughtToTop go back to
    /// the root page.
    /// </summary>
    private DeviceModel ConnectedDevice;
    private ToolbarItem AddLicense;
    /// <summary>
    /// Camera view for the page pushed by LaunchQRScanner; a new one is made on each scan.
    /// </summary>
    private ZXing.Net.Maui.Controls.CameraBarcodeReaderView ScannerOverlay;
    /// <summary>
    /// The delegate types below let other pages and services call back into this page's private
    /// handlers; their instances are built in the constructor.
    /// </summary>
    private delegate void CameraPermissionDelegate(PermissionState permissionState);
    private delegate void ScanCompleteDelegate(string scanResult);
    CameraPermissionDelegate CamPermissionDelegate;
    private ScanCompleteDelegate ScanCompletionDelegate;
    /// <summary>
    /// Set once the first detection event has been seen, so later events from the same scan are
    /// ignored.
    /// </summary>
    private bool isBarcodeDetected;
    /// <summary>
    /// The same instance is given to LicensePacketParser, so items the parser adds raise
    /// LicensesList_CollectionChanged here.
    /// </summary>
    public ObservableCollection<LicenseModel> LicensesList { get; set; }
    private delegate void ApplyFilterDelegate(ObservableCollection<string> filteredList);
    private ApplyFilterDelegate applyFilterDelegate;
    private delegate void ApplySortDelegate(string selectedSortOption);
    private ApplySortDelegate applySortDelegate;
    private string HardwareModel = "";
    private string DeviceSerialNumber = "";
    private string FWVersion = "";
    /// <summary>
    /// License types offered on the filter page; it grows as licenses arrive, holds no duplicates,
    /// gets "None" for licenses with no type and never gets "Region".
    /// </summary>
    private IList<string> licenseTypeList = new List<string>();
    private delegate void LicenseDownloadCompleteDelegate(bool isLicenseDownloadComplete);
    private LicenseDownloadCompleteDelegate licenseDownloadCompleteDelegate;
    private bool IsInitialized;
    /// <summary>
    /// Licenses that match the last filter choice; empty means no filter is in effect, and the full
    /// list is used instead.
    /// </summary>
    private IList<LicenseModel> FilteredLicenseList = new List<LicenseModel>();
    /// <summary>
    /// Result of the last sortLicense call; the Active and Expired tabs draw from it, or from the
    /// full list while it is still empty.
    /// </summary>
    private IList<LicenseModel> SortedLicenseList = new List<LicenseModel>();
    /// <summary>
    /// Compared against "A-Z", "Z-A" and the localized expiry, start and recently added labels in
    /// sortLicense.
    /// </summary>
    private string selectedSortOption = "A-Z";
    /// <summary>
    /// Button texts are kept here while the filter or sort page is open and are copied onto the
    /// buttons in PageBroughtToTop.
    /// </summary>
    private string SortBtnText = ResourceLoader.Instance["sort_by_a_z"];
    /// <summary>
    /// Four cards per row on tablet and desktop, one otherwise; this matches the column definitions
    /// added in InitializeLicenseGrid.
    /// </summary>
    private int colCount = Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop ? 4 : 1;
    /// <summary>
    /// Cell where the next card goes; every time the grid is cleared these go back to 0.
    /// </summary>
    private int row, column;
    /// <summary>
    /// Raw license text from the last file, QR image or clipboard read.
    /// </summary>
    private string licenseData = "";
    /// <summary>
    /// GetStartEndLabel sets these two colours for the card being built, and GetLicenseView then
    /// reads them for its date labels.
    /// </summary>
    Color endDateColor = Colors.Gray;
    Color startDateColor = Colors.Gray;
    /// <summary>
    /// Defaults to ACTIVE, the first enum value, so the page opens on the Active tab.
    /// </summary>
    private SelectedTab selectedTab;
    private enum SelectedTab
    {
        ACTIVE,
        EXPIRED,
        REGION
    };
    /// <summary>
    /// Set by the filter and sort callbacks so that the next PageBroughtToTop re-sorts and redraws
    /// the grid.
    /// </summary>
    private bool isFilterOrSortOption;
    private string FilterButtonText = ResourceLoader.Instance["license_types_all"];

    /// <summary>
    /// The hardware model, serial number and firmware version are only stored here;
    /// PageBroughtToTop passes them to the view model each time.
    /// </summary>
    public LicensesPage(DeviceModel connectedDevice, string hardwareModel, string deviceSerialNumber, string fwVersion)
    {
        InitializeComponent();
        // All callbacks are wired before anything is handed to the parser, so a download-complete
        // call never finds a null delegate.
        CamPermissionDelegate = new CameraPermissionDelegate(HandleCameraPermission);
        ScanCompletionDelegate = new ScanCompleteDelegate(HandleScanCompletion);
        applyFilterDelegate = new ApplyFilterDelegate(HandleFilteredLicense);
        applySortDelegate = new ApplySortDelegate(HandleSortingLicense);
        ConnectedDevice = connectedDevice;
        licenseDownloadCompleteDelegate = new LicenseDownloadCompleteDelegate(HandleLicenseDownloadComplete);

        AddLicense = new()
        {
            Text = "AddLicense",
            IconImageSource = "plus.png"
        };
        // The action sheet returns the chosen localized label, or null when dismissed;
        // LicenseSourceSelected matches the same labels to choose the install path.
        AddLicense.Clicked += async (sender, e) =>
        {
            var response = await DisplayActionSheet(null, null, null, new string[] { ResourceLoader.Instance["install_from_file"],
                ResourceLoader.Instance["install_qr_from_file"],
                ResourceLoader.Instance["qr_scan"],
                ResourceLoader.Instance["paste_license"]
            });
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("Selected Source is: " + response);
            if (response != null)
            {
                LicenseSourceSelected(response);
            }
        };
        ToolbarItems.Add(AddLicense);
        // Filter and sort controls start visible because the page opens on the Active tab; only
        // the Region tab hides them.
        FilterSortLayout.IsVisible = true;
        FilterBtn.Clicked += async (sender, e) =>
        {
            // The filter page gets the known types, the callback and the current selection, so it
            // can show what is already chosen.
            await Navigation.PushAsync(new LicenseFilterPage(licenseTypeList, applyFilterDelegate, FilteredLicenseList));
        };
        SortBtn.Clicked += async (sender, e) =>
        {
            await Navigation.PushAsync(new LicenseSortPage(applySortDelegate, selectedSortOption));
        };
        HardwareModel = hardwareModel;
        DeviceSerialNumber = deviceSerialNumber;
        FWVersion = fwVersion;
        // The list and its handler are set up before the parser gets the list, so no change made
        // by the parser goes unseen.
        LicensesList = new ObservableCollection<LicenseModel>();
        LicensesList.CollectionChanged += LicensesList_CollectionChanged;
        LicensePacketParser.Instance.SetLicenseListCollection(LicensesList);
        LicensePacketParser.Instance.SetConnectedDeviceSerialNumber(deviceSerialNumber);
        LicensePacketParser.Instance.SetLicenseDownloadCompleteDelegate(licenseDownloadCompleteDelegate);
        // Column definitions must exist before UpdateView places cards at columns 1 to 3 on wide
        // screens.
        InitializeLicenseGrid();
    }

    /// <summary>
    /// Called by the parser when the download finishes. Cards were appended one at a time as items
    /// arrived, so this clears them and redraws the full list in the current sort order; an empty
    /// list leaves the grid as it is.
    /// </summary>
    private void HandleLicenseDownloadComplete(bool isLicenseDownloadComplete)
    {
        if (isLicenseDownloadComplete)
        {
            if (LicensesList.Count > 0)
            {
                LicenseGrid.Children.Clear();
                column = 0;
                row = 0;
                sortLicense(LicensesList, selectedSortOption);
            }
        }
    }

    /// <summary>
    /// Only stores the choice and clears the grid; sorting and drawing happen in PageBroughtToTop
    /// when this page is shown again after the sort page closes.
    /// </summary>
    private void HandleSortingLicense(string selectedSortOption)
    {
        isFilterOrSortOption = true;
        this.selectedSortOption = selectedSortOption;
        // For example "Z-A" gives the sort_by text followed by " Z-A".
        SortBtnText = ResourceLoader.Instance["sort_by"] + " " + selectedSortOption;
        LicenseGrid.Children.Clear();
        column = 0;
        row = 0;
    }

    /// <summary>
    /// Sorts into SortedLicenseList and draws it, with UpdateView applying the current tab's
    /// filter. The caller must clear the grid and reset the cursor first, because UpdateView
    /// appends. An option matching none of the labels leaves SortedLicenseList as it was and draws
    /// that.
    /// </summary>
    private void sortLicense(IList<LicenseModel> filteredLicenseList, string selectedSortOption)
    {
        if (selectedSortOption.Equals("A-Z"))
        {
            SortedLicenseList = filteredLicenseList.OrderBy(o => o.LicenseName).ToList();
        }
        else if (selectedSortOption.Equals("Z-A"))
        {
            SortedLicenseList = filteredLicenseList.OrderByDescending(o => o.LicenseName).ToList();
        }
        else if (selectedSortOption.Equals(ResourceLoader.Instance["sort_by_expiry_date"]))
        {
            // Licenses with an end date come first, earliest first, and those with EndDate 0 (no
            // expiry) follow. For end dates 0, 300 and 100 the order is 100, 300, 0.
            SortedLicenseList = (from o in filteredLicenseList.Where(p => p.EndDate != 0) orderby o.EndDate select o).ToList();
            ((List<LicenseModel>)SortedLicenseList).AddRange((from o in filteredLicenseList where o.EndDate == 0 select o).ToList());
        }
        else if (selectedSortOption.Equals(ResourceLoader.Instance["sort_by_start_date"]))
        {
            // Start date and insertion time sort newest first.
            SortedLicenseList = filteredLicenseList.OrderByDescending(o => o.StartDate).ToList();
        }
        else if (selectedSortOption.Equals(ResourceLoader.Instance["sort_by_recently_added"]))
        {
            SortedLicenseList = filteredLicenseList.OrderByDescending(o => o.InsertedAt).ToList();
        }
        UpdateView(SortedLicenseList);
    }

    /// <summary>
    /// Called by the filter page with the chosen type names. A non-empty choice keeps only licenses
    /// whose type is in it; an empty one clears FilteredLicenseList so the full list is shown
    /// again. Drawing waits for PageBroughtToTop.
    /// </summary>
    private void HandleFilteredLicense(ObservableCollection<string> filteredList)
    {
        isFilterOrSortOption = true;
        ServiceHelper.GetService<IFileLogger>().LogAndFlush("Filtered list is with count : " + filteredList.Count);
        if (filteredList != null && filteredList.Count > 0)
        {
            FilteredLicenseList = LicensesList.Where(p => filteredList.Contains(p.LicenseType)).ToList();

            // "None" stands for licenses with no type, which a Contains test on the null type
            // cannot match, so they are added separately.
            if (filteredList.Contains("None"))
            {
                var list = LicensesList.Where(p => p.LicenseType == null).ToList();
                ((List<LicenseModel>)FilteredLicenseList).AddRange(list);
            }
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("Filtered license list is with count : " + FilteredLicenseList.Count);
            FilterBtn.Text = ResourceLoader.Instance["license_types"];
            var text = "";
            // One choice shows its name, for example "Trial"; two or more show the first name
            // followed by ",..".
            if (filteredList.Count > 1)
            {
                text = filteredList[0] + ",..";
            }
            else
            {
                text = filteredList[0];
            }
            FilterButtonText = FilterBtn.Text + " " + text;
        }
        else
        {
            FilterButtonText = ResourceLoader.Instance["license_types_all"];
            FilteredLicenseList.Clear();
        }
        LicenseGrid.Children.Clear();
        column = 0;
        row = 0;
    }

    /// <summary>
    /// Pops the scanner page pushed by LaunchQRScanner before the scanned text is processed.
    /// </summary>
    private void HandleScanCompletion(string scanResult)
    {
        Navigation.PopAsync();
        ProcessAndInstallLicense(scanResult, ResourceLoader.Instance["qr_scan"]);
    }

    /// <summary>
    /// installationType is the localized source label and decides which error message is shown.
    /// When the license is accepted for upload the progress stays up;
    /// LicensesList_CollectionChanged dismisses it when the list next changes.
    /// </summary>
    private void ProcessAndInstallLicense(string license, string installationType)
    {
        if (!string.IsNullOrEmpty(license))
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // GetValidLicenseJSON returns null for text it does not accept; this is checked
                // before any upload starts.
                licenseData = LicensePacketParser.Instance.GetValidLicenseJSON(license);
                if (licenseData != null)
                {
                    ShowProgress(ResourceLoader.Instance["installing_license"], false);
                    // A failed upload start dismisses the progress, since no collection change
                    // will follow to dismiss it.
                    if (!LicensePacketParser.Instance.UploadLicenseContent(licenseData))
                    {
                        DismissProgress();
                    }
                }
                else
                {
                    DismissProgress();
                    showAlertBasedOnInstallationType(installationType);
                }
            });
        }
        else
        {
            DismissProgress();
            showAlertBasedOnInstallationType(installationType);
        }
    }

    /// <summary>
    /// File and camera sources share one alert, a QR image file gets its own, and clipboard text
    /// gets a toast instead of an alert. Any other label shows nothing.
    /// </summary>
    private async void showAlertBasedOnInstallationType(string installationType)
    {
        if (installationType.Equals(ResourceLoader.Instance["install_from_file"]) || installationType.Equals(ResourceLoader.Instance["qr_scan"]))
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("Alert shown");
            await AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["invalid_license"],
                        ResourceLoader.Instance["invaild_license_file_format"], ResourceLoader.Instance["Ok"], null);
        }
        else if (installationType.Equals(ResourceLoader.Instance["install_qr_from_file"]))
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("Alert shown");
            await AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["invalid_license"],
                        ResourceLoader.Instance["choose_valid_license"], ResourceLoader.Instance["Ok"], null);
        }
        else if (installationType.Equals(ResourceLoader.Instance["paste_license"]))
        {
            AlertUtil.Instance.ShowToast(ResourceLoader.Instance["invalid_data_in_clipboard"]);
        }
    }

    /// <summary>
    /// Called back by RequestCameraPermission; a denial only shows a toast.
    /// </summary>
    private void HandleCameraPermission(PermissionState permissionState)
    {
        if (permissionState == PermissionState.STATE_PERMISSION_GRANTED)
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("Device info: " + Microsoft.Maui.Devices.DeviceInfo.Manufacturer + " " + Microsoft.Maui.Devices.DeviceInfo.Model);
            // Devices reporting this manufacturer scan with the front camera, and all others with
            // the rear camera.
            if (Microsoft.Maui.Devices.DeviceInfo.Manufacturer.Equals("Brimeto"))
            {
                LaunchQRScanner(true);
            }
            else
            {
                LaunchQRScanner(false);
            }
        }
        else
        {
            AlertUtil.Instance.ShowToast(ResourceLoader.Instance["camera_permission"]);
        }
    }

    /// <summary>
    /// Pushes a page with one camera barcode view. The flag is reset first so the new scan can
    /// report once, and any exception while building or pushing the page is only logged.
    /// </summary>
    private async void LaunchQRScanner(bool isQRForDisplay)
    {
        ServiceHelper.GetService<IFileLogger>().LogAndFlush("QRScanner Launched");
        isBarcodeDetected = false;
        try
        {
            ContentPage contentPage = new ContentPage();
            ScannerOverlay = new ZXing.Net.Maui.Controls.CameraBarcodeReaderView
            {
                Options = new ZXing.Net.Maui.BarcodeReaderOptions
                {
                    AutoRotate = true,
                    Multiple = false,
                    TryHarder = true,
                    TryInverted = false,
                },
                IsTorchOn = false,
                IsDetecting = true,
            };
            if (isQRForDisplay)
            {
                ScannerOverlay.CameraLocation = ZXing.Net.Maui.CameraLocation.Front;
            }
            else
            {
                ScannerOverlay.CameraLocation = ZXing.Net.Maui.CameraLocation.Rear;
            }
            // The first event schedules HandleScanCompletion on the main thread with the first
            // result's value; the flag set right after stops later events from scheduling it
            // again.
            ScannerOverlay.BarcodesDetected += (object sender, ZXing.Net.Maui.BarcodeDetectionEventArgs result) =>
            {
                if (!isBarcodeDetected)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        ServiceHelper.GetService<IFileLogger>().LogAndFlush("Scanned data in LaunchQRScanner : " + result.Results[0].Value);
                        HandleScanCompletion(result.Results[0].Value);
                    });
                }
                isBarcodeDetected = true;
            };
            contentPage.Content = ScannerOverlay;
            await Navigation.PushAsync(contentPage);
        }
        catch (Exception ex)
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(ex);
        }
    }

    /// <summary>
    /// A label that matches none of the four options does nothing.
    /// </summary>
    private void LicenseSourceSelected(string selectedSource)
    {
        if (selectedSource.Equals(ResourceLoader.Instance["install_from_file"]))
        {
            InstallLicenseFile();
        }
        else if (selectedSource.Equals(ResourceLoader.Instance["install_qr_from_file"]))
        {
            InstallQRCodeFile();
        }
        else if (selectedSource.Equals(ResourceLoader.Instance["qr_scan"]))
        {
            InitiateQRScanner();
        }
        else if (selectedSource.Equals(ResourceLoader.Instance["paste_license"]))
        {
            PasteFromClipboard();
        }
    }

    /// <summary>
    /// Reads clipboard text into licenseData; empty text ends with the clipboard toast from
    /// showAlertBasedOnInstallationType.
    /// </summary>
    private void PasteFromClipboard()
    {
        licenseData = ServiceHelper.GetService<ICommonUtil>().GetClipBoardText();
        ProcessAndInstallLicense(licenseData, ResourceLoader.Instance["paste_license"]);
    }

    /// <summary>
    /// The scan starts only when HandleCameraPermission is called back with a granted state.
    /// </summary>
    private void InitiateQRScanner()
    {
        ServiceHelper.GetService<ICommonUtil>().RequestCameraPermission(CamPermissionDelegate);
    }

    /// <summary>
    /// Adds one star-sized row and one star-sized column, plus three more columns on tablet and
    /// desktop, giving the colCount columns.
    /// </summary>
    private void InitializeLicenseGrid()
    {
        LicenseGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        LicenseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
        {
            LicenseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            LicenseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            LicenseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        }
    }

    /// <summary>
    /// Appends cards for added items only: a removal or reset gives an empty list, which UpdateView
    /// handles by clearing the grid. The progress is dismissed first, which also ends the install
    /// progress from ProcessAndInstallLicense.
    /// </summary>
    private void LicensesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        DismissProgress();
        var newItems = e.NewItems;
        IList<LicenseModel> list = new List<LicenseModel>();
        if (newItems != null && newItems.Count > 0)
        {
            foreach (LicenseModel license in newItems)
            {
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("License name updated in updateview : " + license.LicenseName);
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("License code updated in updateview : " + license.LicenseCode);
                list.Add(license);
            }
        }
        GetLicenseTypes(list);
        UpdateView(list);
    }

    /// <summary>
    /// Only the type of the first model in the batch is checked. A null type adds "None", and
    /// "Region" is left out because those licenses have their own tab.
    /// </summary>
    private void GetLicenseTypes(IList<LicenseModel> licenseModels)
    {
        if (licenseModels.Count > 0)
        {
            var licenseTypes = licenseModels.Select(x => x.LicenseType).ToList();
            if (licenseTypes.ElementAt(0) == null)
            {
                if (!licenseTypeList.Contains("None"))
                {
                    licenseTypeList.Add("None");
                }
            }
            else if (licenseTypes.ElementAt(0) != null)
            {
                if (!licenseTypeList.Contains(licenseTypes.ElementAt(0)) && !licenseTypes.ElementAt(0).Equals("Region"))
                {
                    licenseTypeList.Add(licenseTypes.ElementAt(0));
                }
            }
        }
    }

    /// <summary>
    /// Filters the given list for the current tab and appends a card for each match at the cursor,
    /// so callers clear the grid first for a full redraw. An empty input clears the grid instead.
    /// End dates are milliseconds since 1970, and 0 means no expiry.
    /// </summary>
    private void UpdateView(IList<LicenseModel> licenseModels)
    {
        if (licenseModels.Count > 0)
        {
            switch (selectedTab)
            {
                case SelectedTab.EXPIRED:
                    // Expired means a non-zero end date earlier than now; Region licenses are
                    // included here as well.
                    licenseModels = licenseModels.Where(p => p.EndDate != 0 && (new DateTime(1970, 1, 1)).AddMilliseconds(p.EndDate) < DateTime.Now).ToList();
                    break;
                case SelectedTab.ACTIVE:
                    // Active means any type except "Region", and either no end date or one later
                    // than now.
                    licenseModels = licenseModels.Where(p => (p.LicenseType == null || (p.LicenseType != null && !p.LicenseType.Equals("Region")))
                                        && (p.EndDate == 0 || (new DateTime(1970, 1, 1)).AddMilliseconds(p.EndDate) > DateTime.Now)).ToList();
                    break;
                case SelectedTab.REGION:
                    licenseModels = licenseModels.Where(p => p.LicenseType != null && p.LicenseType.Equals("Region")
                                        && (p.EndDate == 0 || (new DateTime(1970, 1, 1)).AddMilliseconds(p.EndDate) > DateTime.Now)).ToList();
                    break;
            }
            foreach (var data in licenseModels)
            {
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("License data after LINQ query : " + data.LicenseName);
                LicenseGrid.Add(GetLicenseView(data), column, row);
                // The cursor moves along a row and wraps at colCount. With 4 columns, six cards go
                // to columns 0 to 3 of row 0, then columns 0 and 1 of row 1; with 1 column each
                // card gets its own row.
                if (column + 1 == colCount)
                {
                    column = 0;
                    row++;
                }
                else
                {
                    column++;
                }
            }
        }
        else
        {
            if (LicenseGrid.Children.Count != 0)
            {
                LicenseGrid.Children.Clear();
                column = 0;
                row = 0;
            }
        }
        // The no-results label appears whenever the grid ends up empty, whether from no licenses
        // or from the tab filter.
        NoResultLabel.IsVisible = LicenseGrid.Children.Count == 0;
    }

    /// <summary>
    /// Builds one card with name, type, start label and end label. Each date label's Text is set
    /// before its TextColor, so the colour GetStartEndLabel has just chosen is the one used.
    /// </summary>
    private View GetLicenseView(LicenseModel licenseData)
    {
        StackLayout licenseView = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Vertical,
            BackgroundColor = Colors.White,
            Padding = 8,
            AutomationId = "licenselist",
            Spacing = 3
        };

        Label licenseName = new Label
        {
            Text = licenseData.LicenseName,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            TextColor = Colors.DarkSlateGray,
            FontAttributes = FontAttributes.Bold,
            LineBreakMode = LineBreakMode.WordWrap,
            FontSize = 18,
            AutomationId = "licenseTitle"
        };

        Label licenseType = new Label
        {
            Text = licenseData.LicenseType,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            TextColor = Colors.DarkSlateGray,
            LineBreakMode = LineBreakMode.WordWrap,
            FontSize = 16,
            AutomationId = "licenseType"
        };

        Label licenseStartDate = new Label
        {
            Text = GetStartEndLabel("licenseStart", licenseData),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0, 2, 0, 0),
            TextColor = startDateColor,
            LineBreakMode = LineBreakMode.WordWrap,
            AutomationId = "licenseStartDate",
            FontSize = 16
        };

        Label licenseExpiryDate = new Label
        {
            Text = GetStartEndLabel("licenseEnd", licenseData),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            TextColor = endDateColor,
            LineBreakMode = LineBreakMode.WordWrap,
            AutomationId = "licenseEndDate",
            FontSize = 16
        };

        licenseView.Children.Add(licenseName);
        licenseView.Children.Add(licenseType);
        licenseView.Children.Add(licenseStartDate);
        licenseView.Children.Add(licenseExpiryDate);
        return licenseView;
    }

    /// <summary>
    /// Returns the start or end text for one license and, as a side effect, sets startDateColor or
    /// endDateColor. Any label other than "licenseStart" is treated as the end date.
    /// </summary>
    private string GetStartEndLabel(string label, LicenseModel licenseData)
    {
        var legacyDate = new DateTime(1970, 1, 1);
        // Now, in milliseconds since 1970, so it compares directly with StartDate and EndDate.
        var currentTimeInMillis = (long)(DateTime.Now - legacyDate).TotalMilliseconds;
        if (label.Equals("licenseStart"))
        {
            if (currentTimeInMillis > licenseData.StartDate)
            {
                startDateColor = Color.FromArgb("#349C44");
                return ResourceLoader.Instance["license_started"] + " \t" + ConvertToLocalDate(licenseData.StartDate);
            }
            else
            {
                startDateColor = Color.FromArgb("#6A6E79");
                return ResourceLoader.Instance["license_yet_to_start"] + " \t" + ConvertToLocalDate(licenseData.StartDate);
            }
        }
        else
        {
            // EndDate 0 means the license never expires and shows "NA".
            if (licenseData.EndDate == 0)
            {
                endDateColor = Color.FromArgb("#6A6E79");
                return ResourceLoader.Instance["license_expires"] + " \t" + " NA";
            }
            else if (currentTimeInMillis < licenseData.EndDate)
            {
                var endDate = ConvertToLocalDate(licenseData.EndDate);
                var startDate = ConvertToLocalDate(licenseData.StartDate);
                // Both dates are formatted and parsed back, so the span is measured between the
                // shown calendar days and not the exact times.
                setExpiryDateColor(DateTime.Parse(startDate), DateTime.Parse(endDate));
                return ResourceLoader.Instance["license_expires"] + " \t" + endDate;
            }
            else
            {
                endDateColor = Colors.Red;
                return ResourceLoader.Instance["license_expired"] + " \t" + ConvertToLocalDate(licenseData.EndDate);
            }
        }
    }

    /// <summary>
    /// Treats the value as milliseconds since 1970 UTC, converts to local time and formats as a
    /// short month name, two-digit day and four-digit year.
    /// </summary>
    private string ConvertToLocalDate(long timeInMilliseconds)
    {
        TimeSpan timeSpan = TimeSpan.FromMilliseconds(double.Parse(timeInMilliseconds.ToString()));
        DateTime utcTime = new DateTime(1970, 1, 1) + timeSpan;
        DateTime localTime = utcTime.ToLocalTime();
        return localTime.ToString("MMM dd, yyyy");
    }

    /// <summary>
    /// Only whole days count, because span.Days drops any part of a day. Dates 30 days apart take
    /// the first colour, while 31 days apart fall through to gray.
    /// </summary>
    private void setExpiryDateColor(DateTime startDate, DateTime expiryDate)
    {
        TimeSpan span = expiryDate - startDate;

        // Spans of exactly 30, 60 or 90 days have their own colour; any other span is gray.
        if (span.Days == 30)
        {
            endDateColor = Color.FromArgb("#DA212C");
        }
        else if (span.Days == 60)
        {
            endDateColor = Color.FromArgb("#FF8C00");
        }
        else if (span.Days == 90)
        {
            endDateColor = Color.FromArgb("#FBAD26");
        }
        else
        {
            endDateColor = Colors.Gray;
        }
    }

    /// <summary>
    /// Runs the pop on the main thread, since PageBroughtToTop can call this during a lifecycle
    /// callback.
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
    /// Picks an image, decodes a QR code from it and installs the decoded text. The view model's
    /// progress delegate is set before the picker opens, and names not ending in .jpg, .png or jpeg
    /// get the invalid-photo alert.
    /// </summary>
    private async void InstallQRCodeFile()
    {
        LicensesPageViewModel viewModel = BindingContext as LicensesPageViewModel;
        viewModel?.setProgressDelegate();
        PickedItemDetails filepath = await ShifterApp.Helpers.ServiceHelper.GetService<IFileExplorer>().OpenFilePicker(FileType.FILE_TYPE_QR_IMAGE, FileAccessMode.OPEN, null);
        if (filepath != null && !string.IsNullOrEmpty(filepath.FileUri))
        {
            string QRImageFileName = filepath.FileName;
            if (QRImageFileName != null && (QRImageFileName.ToLower().EndsWith(".jpg") || QRImageFileName.ToLower().EndsWith(".png") || QRImageFileName.ToLower().EndsWith("jpeg")))
            {
                ShowProgress(ResourceLoader.Instance["please_wait"], false);
                // The decoded text goes to ProcessAndInstallLicense, which handles null or empty
                // text with the QR-file alert.
                licenseData = ServiceHelper.GetService<IQRImageReader>().ReadQRImage(filepath.FileUri);
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("Read QRImage data is : " + licenseData);
                ProcessAndInstallLicense(licenseData, ResourceLoader.Instance["install_qr_from_file"]);
            }
            else
            {
                DismissProgress();
                await AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["invalid_photo"],
                   ResourceLoader.Instance["choose_photo_in_correct_format"], ResourceLoader.Instance["Ok"], null);
            }
        }
        else
        {
            DismissProgress();
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("------ " + "Error occured in file selection ");
        }
    }

    /// <summary>
    /// Reads the picked license file as text and installs it; a cancelled pick or an empty URI is
    /// only logged.
    /// </summary>
    private async void InstallLicenseFile()
    {
        LicensesPageViewModel viewModel = BindingContext as LicensesPageViewModel;
        viewModel?.setProgressDelegate();
        PickedItemDetails filepath = await ShifterApp.Helpers.ServiceHelper.GetService<IFileExplorer>().OpenFilePicker(FileType.FILE_TYPE_LICENSE, FileAccessMode.OPEN, null);
        if (filepath != null && !string.IsNullOrEmpty(filepath.FileUri))
        {
            licenseData = FileUtil.Instance.ReadFile(filepath.FileUri);
            ProcessAndInstallLicense(licenseData, ResourceLoader.Instance["install_from_file"]);
        }
        else
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("------ " + "Error occured in file selection ");
        }
    }

    /// <summary>
    /// Each tab click moves the selector under its button, clears the grid, resets the cursor and
    /// redraws. Expired and Active use the last sorted list when one exists, otherwise the full
    /// list.
    /// </summary>
    void ExpiredLicenseBtn_Clicked(System.Object sender, System.EventArgs e)
    {
        FilterSortLayout.IsVisible = true;
        Selector.TranslationX = ExpiredLicenseBtn.X;
        selectedTab = SelectedTab.EXPIRED;
        LicenseGrid.Children.Clear();
        column = 0;
        row = 0;
        if (SortedLicenseList.Count == 0)
        {
            UpdateView(LicensesList);
        }
        else
        {
            UpdateView(SortedLicenseList);
        }
    }

    /// <summary>
    /// The Region tab hides filter and sort, so it always draws from the full list and ignores any
    /// sort.
    /// </summary>
    void RegionLicenseBtn_Clicked(System.Object sender, System.EventArgs e)
    {
        FilterSortLayout.IsVisible = false;
        Selector.TranslationX = RegionLicenseBtn.X;
        selectedTab = SelectedTab.REGION;
        LicenseGrid.Children.Clear();
        column = 0;
        row = 0;
        UpdateView(LicensesList);
    }

    void ActiveLicenseBtn_Clicked(System.Object sender, System.EventArgs e)
    {
        FilterSortLayout.IsVisible = true;
        Selector.TranslationX = ActiveLicenseBtn.X;
        selectedTab = SelectedTab.ACTIVE;
        LicenseGrid.Children.Clear();
        column = 0;
        row = 0;
        if (SortedLicenseList.Count == 0)
        {
            UpdateView(LicensesList);
        }
        else
        {
            UpdateView(SortedLicenseList);
        }
    }

    /// <summary>
    /// The setup runs only when App.PageStack has this page on top, and PageBroughtToTop is not
    /// called otherwise.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (App.PageStack.Peek().Equals(this))
        {
            PageBroughtToTop();
        }
    }

    /// <summary>
    /// Leaves for the root page when the device is gone or its Bluetooth link is off. Otherwise it
    /// refreshes the view model, starts the license download only on the first showing, and redraws
    /// after a filter or sort choice.
    /// </summary>
    public override void PageBroughtToTop()
    {
        if (ConnectedDevice == null || ((ConnectedDevice.DeviceType == DeviceType.BLUETOOTH_DEVICE) && !ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn()))
        {
            NavigateToRootPage();
            return;
        }
        LicensesPageViewModel viewModel = BindingContext as LicensesPageViewModel;
        viewModel?.PageAppearing();
        viewModel?.SetData(HardwareModel, DeviceSerialNumber, FWVersion);
        if (!IsInitialized)
        {
            IsInitialized = true;
            ShowProgress(ResourceLoader.Instance["please_wait"], false);
            // The download is asynchronous; its progress is dismissed by
            // LicensesList_CollectionChanged when items arrive.
            LicensePacketParser.Instance.DownloadLicenseFromShifter();
        }
        if (isFilterOrSortOption)
        {
            isFilterOrSortOption = false;
            FilterBtn.Text = FilterButtonText;
            SortBtn.Text = SortBtnText;
            ShowProgress(ResourceLoader.Instance["please_wait"], false);
            // The sort uses the filtered licenses when a filter is in effect and the full list
            // otherwise; the grid was already cleared by the filter or sort callback.
            if (FilteredLicenseList.Count > 0)
            {
                sortLicense(FilteredLicenseList, selectedSortOption);
            }
            else
            {
                sortLicense(LicensesList, selectedSortOption);
            }
            DismissProgress();
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        LicensesPageViewModel viewModel = BindingContext as LicensesPageViewModel;
        viewModel?.PageDisappearing();
    }

    /// <summary>
    /// Button positions change with layout, so the selector is placed again under the current tab's
    /// button on every size change.
    /// </summary>
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        switch (selectedTab)
        {
            case SelectedTab.EXPIRED:
                Selector.TranslationX = ExpiredLicenseBtn.X;
                break;
            case SelectedTab.ACTIVE:
                Selector.TranslationX = ActiveLicenseBtn.X;
                break;
            case SelectedTab.REGION:
                Selector.TranslationX = RegionLicenseBtn.X;
                break;
        }
    }

    /// <summary>
    /// Nothing needs tearing down when the page is popped.
    /// </summary>
    public override void PagePoppedFromStack() { }
}
