/*
 * Builds a firmware update screen in code and binds every section to an UpdatePageViewModel
 * created inside InitializeComponent. The constructor must run InitializeComponent first, because
 * that is where BindingContext is set, and only then passes navigation and device details to the
 * view model. Lifecycle events are forwarded to the view model: appearing only when this page is
 * on top of App.PageStack, disappearing every time. Most sections (picked file, no file, language
 * warning, complete, failed, updating) are shown or hidden through view model booleans, while the
 * disconnected section starts hidden and has no binding.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Shifter.FormsExtension;
using Shifter.Models;
using Shifter.Util;
using Shifter.ViewModels;
using System.Collections.Generic;

namespace Shifter.Views
{
    public partial class UpdatePage : TBBasePage
    {
        private StackLayout NavigationLayout, HeaderLayout, DeviceInfoLayout, PickedFileDetailsLayout, PickedFileDetailsContainer, FileNotSelectedLayout,
            LanguageUpdateLayout, UpdateCompleteLayout, UnableToUpdateLayout, UpdatingLayout, DeviceDisconnectedLayout;
        private Label BackIcon, UpdateText, ControllerType, SerialNumber, FirmwareVersion, FileIcon, PickedFileName, PickedFileSize, PickedFileSizeUnit,
            RemoveFileIcon, AddFileIcon, UpdateCompleteIcon, UnableToUpdateIcon;
        private Image DeviceIcon;
        private Button UpdateFileButton, AddFileButton, RetryButton, ViewLogsButton;
        private ProgressBar UpdateProgressBar;

        public UpdatePage(DeviceModel connectedDevice, string hardwareModel, string deviceSerialNumber, string fwVersion, HardwareInfo hardwareInfo)
        {
            InitializeComponent();
            if (BindingContext is UpdatePageViewModel viewModel)
            {
                viewModel.Navigation = Navigation;
                // Only the device name is taken from connectedDevice.
                viewModel.SetData(connectedDevice.DeviceName, hardwareModel, deviceSerialNumber, fwVersion, hardwareInfo);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Another page above this one on the stack means this page is not really in front, so
            // the view model refresh is skipped.
            if (App.PageStack.Peek().Equals(this))
            {
                PageBroughtToTop();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as UpdatePageViewModel)?.PageDisappearing();
        }

        public override void PageBroughtToTop()
        {
            (BindingContext as UpdatePageViewModel)?.PageAppearing();
        }

        public override void PagePoppedFromStack()
        {
        }

        private void OnBackIconTapped(object sender, EventArgs e)
        {
            (BindingContext as UpdatePageViewModel)?.BackClicked();
        }

        private void InitializeComponent()
        {
            var headerColor = Color.FromArgb("#055795");
            var buttonColor = Color.FromArgb("#196FA7");
            var fileIconColor = Color.FromArgb("#009AD9");

            var tabsSmallFontSize = new OnPlatform<double>();
            tabsSmallFontSize.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = 25d });
            var tabsMediumFontSize = new OnPlatform<double>();
            tabsMediumFontSize.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = 25d });
            var stringConverter = new StringValueConvertor();

            Resources = new ResourceDictionary
            {
                { "TabsSmallFontSize", tabsSmallFontSize },
                { "TabsMediumFontSize", tabsMediumFontSize },
                { "StringConverter", stringConverter }
            };

            NavigationPage.SetHasNavigationBar(this, false);
            this.SetBinding(TBBasePage.IsProgressIndicatorLayoutProperty, "IsProgressIndicatorLayout");
            this.SetBinding(TBBasePage.UpdateProgressValueProperty, "UpdateProgressValue");
            this.SetBinding(TBBasePage.TextProperty, "IndicatorText");
            this.SetBinding(TBBasePage.IsShowSnackBarProperty, "IsShowSnackBar");
            this.SetBinding(TBBasePage.SnackBarMessageProperty, "SnackBarMessage");
            this.SetBinding(TBBasePage.SnackBarBgColorProperty, "SnackBarBgColor");
            this.SetBinding(TBBasePage.UpdateProgressProperty, "UpdateProgress");
            this.SetBinding(TBBasePage.TextColorProperty, "TextColor");
            this.SetBinding(TBBasePage.IsActivityIndicatorLayoutProperty, "IsActivityIndicatorLayout");
            this.SetBinding(TBBasePage.IsActivityIndicatorProperty, "IsActivityIndicator");
            AutomationId = "UpdateFirmware";
            Title = TranslateText("update_firmware");
            BindingContext = new UpdatePageViewModel();

            double smallFontSize = tabsSmallFontSize;
            double mediumFontSize = tabsMediumFontSize;
            var fontName = LookupResource("TabsFontName") is OnPlatform<string> fontNames ? fontNames : (string)LookupResource("TabsFontName");
            var symbolConverter = (IValueConverter)LookupResource("TabsFontSymbolConverter");

            var rootLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Navigation bar
            NavigationLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10),
                BackgroundColor = headerColor
            };
            var navigationGrid = new Grid { ColumnSpacing = 5 };
            navigationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            navigationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            NavigationLayout.Children.Add(navigationGrid);

            BackIcon = new Label
            {
                Margin = new Thickness(5, 5, 0, 0),
                TextColor = Colors.White,
                AutomationId = "BackIcon",
                FontSize = smallFontSize,
                FontFamily = fontName
            };
            BackIcon.SetBinding(Label.TextProperty, FontSymbolBinding(TabsFontIconSymbols.BackIcon, symbolConverter));
            var backIconTap = new TapGestureRecognizer();
            backIconTap.Tapped += OnBackIconTapped;
            BackIcon.GestureRecognizers.Add(backIconTap);
            navigationGrid.Children.Add(BackIcon);

            UpdateText = new Label
            {
                Text = TranslateText("update_firmware"),
                AutomationId = "UpdateFirmware",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Colors.White,
                Margin = new Thickness(18, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(UpdateText, 1);
            navigationGrid.Children.Add(UpdateText);
            rootLayout.Children.Add(NavigationLayout);

            // Device header
            HeaderLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20),
                BackgroundColor = headerColor
            };
            DeviceIcon = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("shifter_icon_white.png"),
                VerticalOptions = LayoutOptions.Center
            };
            HeaderLayout.Children.Add(DeviceIcon);

            DeviceInfoLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(16, 0, 0, 0)
            };
            ControllerType = new Label { AutomationId = "ControllerType", TextColor = Colors.White };
            ControllerType.SetBinding(Label.TextProperty, "HardwareModel");
            DeviceInfoLayout.Children.Add(ControllerType);
            SerialNumber = new Label { AutomationId = "SerialNumber", TextColor = Colors.White };
            SerialNumber.SetBinding(Label.TextProperty, "DeviceSerialNumber");
            DeviceInfoLayout.Children.Add(SerialNumber);
            HeaderLayout.Children.Add(DeviceInfoLayout);

            FirmwareVersion = new Label
            {
                AutomationId = "FirmwareVersion",
                TextColor = Colors.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            FirmwareVersion.SetBinding(Label.TextProperty, "FWVersion");
            HeaderLayout.Children.Add(FirmwareVersion);
            rootLayout.Children.Add(HeaderLayout);

            // Picked file details
            PickedFileDetailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            PickedFileDetailsLayout.SetBinding(VisualElement.IsVisibleProperty, "PickedFileDetailsLayoutVisibility");

            var pickedFileRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.White,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(16, 8, 16, 8)
            };
            FileIcon = new Label
            {
                Margin = new Thickness(0, 0, 28, 0),
                FontSize = smallFontSize,
                FontFamily = fontName,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "FileIcon",
                TextColor = fileIconColor
            };
            FileIcon.SetBinding(Label.TextProperty, FontSymbolBinding(TabsFontIconSymbols.Folder, symbolConverter));
            pickedFileRow.Children.Add(FileIcon);

            PickedFileDetailsContainer = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            PickedFileName = new Label
            {
                AutomationId = "SelectedFileName",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center
            };
            PickedFileName.SetBinding(Label.TextProperty, "PickedItemObj.FileName");
            PickedFileDetailsContainer.Children.Add(PickedFileName);

            var fileSizeRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            PickedFileSize = new Label
            {
                AutomationId = "FileSize",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            PickedFileSize.SetBinding(Label.TextProperty, new Binding("PickedItemObj.FileSize", converter: stringConverter));
            fileSizeRow.Children.Add(PickedFileSize);
            PickedFileSizeUnit = new Label
            {
                Text = "MB",
                AutomationId = "FileSizeUnit",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            fileSizeRow.Children.Add(PickedFileSizeUnit);
            PickedFileDetailsContainer.Children.Add(fileSizeRow);
            pickedFileRow.Children.Add(PickedFileDetailsContainer);

            RemoveFileIcon = new Label
            {
                Margin = new Thickness(15, 0, 0, 0),
                FontSize = smallFontSize,
                FontFamily = fontName,
                AutomationId = "RemoveFile",
                VerticalOptions = LayoutOptions.Center
            };
            RemoveFileIcon.SetBinding(Label.TextProperty, FontSymbolBinding(TabsFontIconSymbols.RemoveFile, symbolConverter));
            var removeFileTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            removeFileTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeleteFileCommand");
            RemoveFileIcon.GestureRecognizers.Add(removeFileTap);
            pickedFileRow.Children.Add(RemoveFileIcon);
            PickedFileDetailsLayout.Children.Add(pickedFileRow);

            var messageRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(16, 8, 16, 8)
            };
            var messageLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                AutomationId = "PIQMessage"
            };
            messageLabel.SetBinding(Label.TextProperty, "PIQMessage");
            messageRow.Children.Add(messageLabel);
            PickedFileDetailsLayout.Children.Add(messageRow);

            UpdateFileButton = new Button
            {
                Text = TranslateText("update_now"),
                AutomationId = "UpdateButton",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                BackgroundColor = buttonColor,
                TextColor = Colors.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(8, 8, 8, 18)
            };
            UpdateFileButton.SetBinding(Button.CommandProperty, "UpdateButtonCommand");
            PickedFileDetailsLayout.Children.Add(UpdateFileButton);
            rootLayout.Children.Add(PickedFileDetailsLayout);

            // No file selected
            FileNotSelectedLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            FileNotSelectedLayout.SetBinding(VisualElement.IsVisibleProperty, "FileNotSelectedLayoutVisibility");

            var selectFilePrompt = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };
            AddFileIcon = new Label
            {
                AutomationId = "AddFile",
                FontSize = mediumFontSize,
                FontFamily = fontName,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            AddFileIcon.SetBinding(Label.TextProperty, FontSymbolBinding(TabsFontIconSymbols.Folder, symbolConverter));
            selectFilePrompt.Children.Add(AddFileIcon);
            selectFilePrompt.Children.Add(new Label
            {
                Text = TranslateText("select_file"),
                AutomationId = "SelectFile",
                HorizontalTextAlignment = TextAlignment.Center
            });
            FileNotSelectedLayout.Children.Add(selectFilePrompt);

            AddFileButton = new Button
            {
                Text = TranslateText("select_file"),
                AutomationId = "AddButton",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                BackgroundColor = buttonColor,
                TextColor = Colors.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(8, 8, 8, 18)
            };
            AddFileButton.SetBinding(Button.CommandProperty, "AddFileButtonCommand");
            FileNotSelectedLayout.Children.Add(AddFileButton);
            rootLayout.Children.Add(FileNotSelectedLayout);

            // Language warning
            LanguageUpdateLayout = new StackLayout
            {
                Padding = new Thickness(16),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            LanguageUpdateLayout.SetBinding(VisualElement.IsVisibleProperty, "LanguageWarningLayoutVisibility");
            var languageWarningLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                AutomationId = "LanguageWarning",
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            languageWarningLabel.SetBinding(Label.TextProperty, "LanguageWarningMessage");
            LanguageUpdateLayout.Children.Add(languageWarningLabel);
            rootLayout.Children.Add(LanguageUpdateLayout);

            // Update complete
            UpdateCompleteLayout = new StackLayout
            {
                Padding = new Thickness(32),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            UpdateCompleteLayout.SetBinding(VisualElement.IsVisibleProperty, "UpdateCompleteLayoutVisibility");
            var updateCompleteContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };
            UpdateCompleteIcon = new Label
            {
                AutomationId = "UpdateCompleted",
                FontSize = mediumFontSize,
                FontFamily = fontName,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Colors.Green
            };
            UpdateCompleteIcon.SetBinding(Label.TextProperty, FontSymbolBinding(TabsFontIconSymbols.CheckMarkCircle, symbolConverter));
            updateCompleteContent.Children.Add(UpdateCompleteIcon);
            updateCompleteContent.Children.Add(new Label
            {
                Text = TranslateText("upload_complete"),
                AutomationId = "UpdateCompletedText",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 0)
            });
            var waitForBootLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                AutomationId = "WaitForBoot",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            waitForBootLabel.SetBinding(Label.TextProperty, "WaitForRebootMessage");
            updateCompleteContent.Children.Add(waitForBootLabel);
            UpdateCompleteLayout.Children.Add(updateCompleteContent);
            rootLayout.Children.Add(UpdateCompleteLayout);

            // Unable to update
            UnableToUpdateLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(16)
            };
            UnableToUpdateLayout.SetBinding(VisualElement.IsVisibleProperty, "UnableToUpdateLayoutVisibility");
            var unableToUpdateContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };
            UnableToUpdateIcon = new Label
            {
                AutomationId = "UnableToUpdate",
                FontSize = mediumFontSize,
                FontFamily = fontName,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Colors.Orange
            };
            UnableToUpdateIcon.SetBinding(Label.TextProperty, FontSymbolBinding(TabsFontIconSymbols.WarningExclamation, symbolConverter));
            unableToUpdateContent.Children.Add(UnableToUpdateIcon);
            unableToUpdateContent.Children.Add(new Label
            {
                Text = TranslateText("unable_to_update"),
                AutomationId = "UnableToUpdateText",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 0)
            });
            var failureLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                AutomationId = "FailureText",
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            failureLabel.SetBinding(Label.TextProperty, "FailureText");
            unableToUpdateContent.Children.Add(failureLabel);
            UnableToUpdateLayout.Children.Add(unableToUpdateContent);

            RetryButton = new Button
            {
                AutomationId = "RetryButton",
                Text = TranslateText("retry"),
                BackgroundColor = buttonColor,
                TextColor = Colors.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(8, 28, 8, 0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button))
            };
            RetryButton.SetBinding(Button.CommandProperty, "RetryButtonCommand");
            UnableToUpdateLayout.Children.Add(RetryButton);

            ViewLogsButton = new Button
            {
                AutomationId = "ViewLogsButton",
                Text = TranslateText("view_logs"),
                IsVisible = false,
                BackgroundColor = Colors.White,
                TextColor = buttonColor,
                BorderColor = buttonColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(8, 0, 8, 18)
            };
            ViewLogsButton.SetBinding(Button.CommandProperty, "ViewLogsButtonCommand");
            UnableToUpdateLayout.Children.Add(ViewLogsButton);
            rootLayout.Children.Add(UnableToUpdateLayout);

            // Updating
            UpdatingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            UpdatingLayout.SetBinding(VisualElement.IsVisibleProperty, "UpdatingLayoutVisibility");
            var updatingContent = new StackLayout
            {
                Margin = new Thickness(16),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            updatingContent.Children.Add(new Label
            {
                AutomationId = "UpdatingText",
                HorizontalTextAlignment = TextAlignment.Start,
                Text = TranslateText("updating")
            });
            UpdateProgressBar = new ProgressBar
            {
                AutomationId = "UpdateProgress",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 300
            };
            UpdateProgressBar.SetBinding(ProgressBar.ProgressProperty, "UpdateProgress");
            updatingContent.Children.Add(UpdateProgressBar);
            var percentageLabel = new Label
            {
                AutomationId = "PercentageCompleted",
                HorizontalTextAlignment = TextAlignment.Start
            };
            percentageLabel.SetBinding(Label.TextProperty, "PercentageCompleted");
            updatingContent.Children.Add(percentageLabel);
            var cancelLabel = new Label
            {
                AutomationId = "CancelText",
                HorizontalTextAlignment = TextAlignment.Center
            };
            cancelLabel.SetBinding(Label.TextProperty, "CancelText");
            updatingContent.Children.Add(cancelLabel);
            UpdatingLayout.Children.Add(updatingContent);
            rootLayout.Children.Add(UpdatingLayout);

            // Device disconnected
            DeviceDisconnectedLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            var disconnectedIcon = new Label
            {
                FontSize = mediumFontSize,
                FontFamily = fontName,
                AutomationId = "DeviceDisconnected",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            disconnectedIcon.SetBinding(Label.TextProperty, FontSymbolBinding(TabsFontIconSymbols.DisconnectedDevice, symbolConverter));
            DeviceDisconnectedLayout.Children.Add(disconnectedIcon);
            DeviceDisconnectedLayout.Children.Add(new Label
            {
                Text = TranslateText("disconnected"),
                AutomationId = "DisconnectedText",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 0)
            });
            DeviceDisconnectedLayout.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                AutomationId = "ConnectToDevice",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = TranslateText("connect_to_device")
            });
            DeviceDisconnectedLayout.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                AutomationId = "updateTxt",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = TranslateText("update")
            });
            rootLayout.Children.Add(DeviceDisconnectedLayout);

            Content = rootLayout;
        }

        private static string TranslateText(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private object LookupResource(string key)
        {
            // Only three keys are stored locally, so TabsFontName and TabsFontSymbolConverter fall
            // through to the application-level resources.
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static Binding FontSymbolBinding(TabsFontIconSymbols symbol, IValueConverter converter)
        {
            // The path "." with the enum value as source hands the symbol itself to the converter,
            // which produces the glyph text.
            return new Binding(".", converter: converter, source: symbol);
        }
    }
}
