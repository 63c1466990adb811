/*
 * Builds the beacon details page entirely in code, with a BeaconPageViewModel as BindingContext. A
 * blue header shows hardware model, serial and firmware. Below it sit two tab buttons over a thin
 * selector bar and a prompt label. A details section holds a power switch and a list of parameter
 * rows. A configuration section, hidden at start, holds six label and picker pairs. The tab
 * buttons and the switch are wired to handlers in this class, and BeaconInfoTemplateLoader builds
 * one ViewCell per list item.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Shifter.Controls;
using Shifter.FormsExtension;
using Shifter.Util;
using Shifter.ViewModels;

namespace Shifter.Views;

public partial class BeaconDetailsPage : TBBasePage
{
    private StackLayout RootLayout, HeaderLayout, DeviceInfoLayout, DetailsDataLayout, PowerDataLayout, ConfigDataLayout;
    private Image DeviceIcon;
    private Label ControllerType, SerialNumber, FirmwareVersion, NoResultLabel, PowerMode, SetpowerLabel, SetConfigLabel;
    private Label AdvInterval, TransmitPower, ACCRMSInterval, AccMinMaxInterval, AccMeterODR, AccMeterFs;
    private AbsoluteLayout TabLayout;
    private FlatButton DetailsBtn, ConfigBtn;
    /// <summary>
    /// Selector is a bar 2 units high at y 63 that spans half the tab width, sitting just under the
    /// 60-unit-high tab buttons.
    /// </summary>
    private BoxView Selector;
    private Switch OperationSwitch;
    private ListView BeaconInfoListView;
    private Grid controlGrid;
    /// <summary>
    /// The pickers sit in column 1 of controlGrid, rows 0 to 5, beside their labels in column 0.
    /// The label column is 2* against 1* for pickers, so about 300 units of usable width split
    /// roughly 200 and 100, ignoring padding and spacing.
    /// </summary>
    private CustomPicker AdvIntervalPicker, TransmitPicker, RMSPicker, MinMaxPicker, ODRPicker, FSPicker;

    /// <summary>
    /// Builds the page in code; BindingContext is a fresh BeaconPageViewModel, so all bindings
    /// resolve against it.
    /// </summary>
    private void InitializeComponent()
    {
        RootLayout = new StackLayout();
        HeaderLayout = new StackLayout();
        DeviceIcon = new Image();
        DeviceInfoLayout = new StackLayout();
        ControllerType = new Label();
        SerialNumber = new Label();
        FirmwareVersion = new Label();
        TabLayout = new AbsoluteLayout();
        DetailsBtn = new FlatButton();
        ConfigBtn = new FlatButton();
        Selector = new BoxView();
        NoResultLabel = new Label();
        DetailsDataLayout = new StackLayout();
        PowerDataLayout = new StackLayout();
        PowerMode = new Label();
        OperationSwitch = new Switch();
        SetpowerLabel = new Label();
        BeaconInfoListView = new ListView();
        ConfigDataLayout = new StackLayout();
        controlGrid = new Grid();
        AdvInterval = new Label();
        AdvIntervalPicker = new CustomPicker();
        TransmitPower = new Label();
        TransmitPicker = new CustomPicker();
        ACCRMSInterval = new Label();
        RMSPicker = new CustomPicker();
        AccMinMaxInterval = new Label();
        MinMaxPicker = new CustomPicker();
        AccMeterODR = new Label();
        ODRPicker = new CustomPicker();
        AccMeterFs = new Label();
        FSPicker = new CustomPicker();
        SetConfigLabel = new Label();

        var resources = new ResourceDictionary();
        this.Resources = resources;
        {
            var style = new Style(typeof(Button));
            style.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Colors.Black });
            style.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            style.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
            style.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Setter)) });
            resources.Add(style);
        }
        {
            var converter = new BoolToColorConverter();
            converter.TrueColor = Color.FromArgb("#049CDC");
            converter.FalseColor = Colors.Gray;
            resources.Add("ColorConverter", converter);
        }
        var viewModel = new BeaconPageViewModel();

        this.SetBinding(TBBasePage.IsProgressIndicatorLayoutProperty, new Binding("IsProgressIndicatorLayout"));
        this.SetBinding(TBBasePage.UpdateProgressValueProperty, new Binding("UpdateProgressValue"));
        this.SetBinding(TBBasePage.TextProperty, new Binding("IndicatorText"));
        this.SetBinding(TBBasePage.IsShowSnackBarProperty, new Binding("IsShowSnackBar"));
        this.SetBinding(TBBasePage.SnackBarMessageProperty, new Binding("SnackBarMessage"));
        this.SetBinding(TBBasePage.SnackBarBgColorProperty, new Binding("SnackBarBgColor"));
        this.SetBinding(TBBasePage.UpdateProgressProperty, new Binding("UpdateProgress"));
        this.SetBinding(TBBasePage.IsActivityIndicatorLayoutProperty, new Binding("IsActivityIndicatorLayout"));
        this.SetBinding(TBBasePage.IsActivityIndicatorProperty, new Binding("IsActivityIndicator"));
        this.Title = (string)new TranslateExtension { Text = "beacon_details_page" }.ProvideValue(null);
        this.AutomationId = "Beacon Details";
        this.Resources = resources;
        this.BindingContext = viewModel;

        RootLayout.Orientation = StackOrientation.Vertical;
        RootLayout.Spacing = 0.0;
        RootLayout.VerticalOptions = LayoutOptions.FillAndExpand;
        RootLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

        HeaderLayout.Orientation = StackOrientation.Horizontal;
        HeaderLayout.Padding = new Thickness(15.0);
        HeaderLayout.BackgroundColor = Color.FromArgb("#055795");
        DeviceIcon.Aspect = Aspect.AspectFit;
        DeviceIcon.Source = ImageSource.FromFile("shifter_icon_white.png");
        DeviceIcon.VerticalOptions = LayoutOptions.Center;
        HeaderLayout.Children.Add(DeviceIcon);
        DeviceInfoLayout.Orientation = StackOrientation.Vertical;
        DeviceInfoLayout.Margin = new Thickness(12.0, 0.0, 0.0, 0.0);
        ControllerType.SetBinding(Label.TextProperty, new Binding("HardwareModel", BindingMode.TwoWay));
        ControllerType.TextColor = Colors.White;
        DeviceInfoLayout.Children.Add(ControllerType);
        SerialNumber.SetBinding(Label.TextProperty, new Binding("DeviceSerialNumber", BindingMode.TwoWay));
        SerialNumber.TextColor = Colors.White;
        DeviceInfoLayout.Children.Add(SerialNumber);
        HeaderLayout.Children.Add(DeviceInfoLayout);
        FirmwareVersion.WidthRequest = 45.0;
        FirmwareVersion.SetBinding(Label.TextProperty, new Binding("FWVersion", BindingMode.TwoWay));
        FirmwareVersion.TextColor = Colors.White;
        FirmwareVersion.VerticalOptions = LayoutOptions.Center;
        FirmwareVersion.HorizontalOptions = LayoutOptions.EndAndExpand;
        HeaderLayout.Children.Add(FirmwareVersion);
        RootLayout.Children.Add(HeaderLayout);

        TabLayout.VerticalOptions = LayoutOptions.Fill;
        TabLayout.BackgroundColor = Colors.LightGray;
        DetailsBtn.AutomationId = "Details";
        DetailsBtn.Text = (string)new TranslateExtension { Text = "beacon_details" }.ProvideValue(null);
        DetailsBtn.Clicked += DetailsBtn_Clicked;
        DetailsBtn.BackgroundColor = Colors.LightGray;
        AbsoluteLayout.SetLayoutBounds(DetailsBtn, new Rect(0.0, 0.0, 0.5, 60.0));
        AbsoluteLayout.SetLayoutFlags(DetailsBtn, AbsoluteLayoutFlags.WidthProportional);
        TabLayout.Children.Add(DetailsBtn);
        ConfigBtn.AutomationId = "Configuration";
        ConfigBtn.Text = (string)new TranslateExtension { Text = "configuration" }.ProvideValue(null);
        ConfigBtn.Clicked += ConfigBtn_Clicked;
        ConfigBtn.BackgroundColor = Colors.LightGray;
        AbsoluteLayout.SetLayoutBounds(ConfigBtn, new Rect(1.0, 0.0, 0.5, 60.0));
        AbsoluteLayout.SetLayoutFlags(ConfigBtn, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
        TabLayout.Children.Add(ConfigBtn);
        Selector.AutomationId = "Selector";
        Selector.BackgroundColor = Color.FromArgb("#055795");
        AbsoluteLayout.SetLayoutBounds(Selector, new Rect(0.0, 63.0, 0.5, 2.0));
        AbsoluteLayout.SetLayoutFlags(Selector, AbsoluteLayoutFlags.WidthProportional);
        TabLayout.Children.Add(Selector);
        RootLayout.Children.Add(TabLayout);

        NoResultLabel.Text = (string)new TranslateExtension { Text = "place_beacon" }.ProvideValue(null);
        NoResultLabel.HorizontalTextAlignment = TextAlignment.Center;
        NoResultLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
        NoResultLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
        NoResultLabel.TextColor = Colors.Black;
        NoResultLabel.IsVisible = true;
        RootLayout.Children.Add(NoResultLabel);

        DetailsDataLayout.Orientation = StackOrientation.Vertical;
        DetailsDataLayout.Margin = new Thickness(0.0, 8.0, 0.0, 0.0);
        DetailsDataLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
        DetailsDataLayout.VerticalOptions = LayoutOptions.FillAndExpand;
        PowerDataLayout.Padding = new Thickness(16.0, 8.0, 8.0, 8.0);
        PowerDataLayout.Orientation = StackOrientation.Horizontal;
        PowerMode.AutomationId = "PowerMode";
        PowerMode.Text = (string)new TranslateExtension { Text = "beacon_power" }.ProvideValue(null);
        PowerMode.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        PowerMode.TextColor = Colors.Black;
        PowerMode.HorizontalOptions = LayoutOptions.FillAndExpand;
        PowerMode.VerticalTextAlignment = TextAlignment.Start;
        PowerMode.LineBreakMode = LineBreakMode.NoWrap;
        PowerDataLayout.Children.Add(PowerMode);
        OperationSwitch.AutomationId = "OperationSwitch";
        OperationSwitch.Toggled += OnOperationToggled;
        OperationSwitch.VerticalOptions = LayoutOptions.FillAndExpand;
        OperationSwitch.HorizontalOptions = LayoutOptions.FillAndExpand;
        PowerDataLayout.Children.Add(OperationSwitch);
        DetailsDataLayout.Children.Add(PowerDataLayout);
        SetpowerLabel.AutomationId = "PlaceBeacon";
        SetpowerLabel.Text = (string)new TranslateExtension { Text = "place_beacon_set_power" }.ProvideValue(null);
        SetpowerLabel.HorizontalTextAlignment = TextAlignment.Center;
        SetpowerLabel.HorizontalOptions = LayoutOptions.Center;
        SetpowerLabel.VerticalOptions = LayoutOptions.End;
        SetpowerLabel.FontSize = 20.0;
        SetpowerLabel.TextColor = Colors.Red;
        SetpowerLabel.IsVisible = true;
        SetpowerLabel.Margin = new Thickness(16.0, 0.0, 0.0, 0.0);
        DetailsDataLayout.Children.Add(SetpowerLabel);
        var line = new BoxView();
        line.HeightRequest = 2.0;
        line.BackgroundColor = Colors.Black;
        AbsoluteLayout.SetLayoutBounds(line, new Rect(0.0, 63.0, 0.5, 2.0));
        AbsoluteLayout.SetLayoutFlags(line, AbsoluteLayoutFlags.WidthProportional);
        DetailsDataLayout.Children.Add(line);
        BeaconInfoListView.HorizontalOptions = LayoutOptions.FillAndExpand;
        BeaconInfoListView.VerticalOptions = LayoutOptions.FillAndExpand;
        BeaconInfoListView.SetBinding(ListView.ItemsSourceProperty, new Binding("BeaconInfoList"));
        BeaconInfoListView.HasUnevenRows = true;
        BeaconInfoListView.SeparatorColor = Colors.LightGray;
        BeaconInfoListView.AutomationId = "BeconInfoList";
        BeaconInfoListView.SeparatorVisibility = SeparatorVisibility.Default;
        var itemTemplate = new DataTemplate();
        var templateLoader = new BeaconInfoTemplateLoader();
        templateLoader.parentValues = new object[] { itemTemplate, BeaconInfoListView, DetailsDataLayout, RootLayout, this };
        templateLoader.root = this;
        itemTemplate.LoadTemplate = templateLoader.LoadDataTemplate;
        BeaconInfoListView.ItemTemplate = itemTemplate;
        DetailsDataLayout.Children.Add(BeaconInfoListView);
        RootLayout.Children.Add(DetailsDataLayout);

        ConfigDataLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
        ConfigDataLayout.VerticalOptions = LayoutOptions.FillAndExpand;
        ConfigDataLayout.Margin = new Thickness(0.0, 8.0, 0.0, 8.0);
        ConfigDataLayout.IsVisible = false;
        ConfigDataLayout.Orientation = StackOrientation.Vertical;
        controlGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
        controlGrid.Padding = new Thickness(16.0, 8.0, 8.0, 8.0);
        controlGrid.RowSpacing = 10.0;
        controlGrid.ColumnSpacing = 2.0;
        controlGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        controlGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        controlGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        controlGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        controlGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        controlGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        controlGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(2.0, GridUnitType.Star)));
        controlGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)));

        Grid.SetRow(AdvInterval, 0);
        Grid.SetColumn(AdvInterval, 0);
        AdvInterval.AutomationId = "AdvIntervalLabel";
        AdvInterval.Text = (string)new TranslateExtension { Format = "(ms)", Text = "adv_interval" }.ProvideValue(null);
        AdvInterval.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        AdvInterval.TextColor = Colors.Black;
        AdvInterval.HorizontalOptions = LayoutOptions.FillAndExpand;
        AdvInterval.VerticalOptions = LayoutOptions.Center;
        AdvInterval.VerticalTextAlignment = TextAlignment.Start;
        AdvInterval.LineBreakMode = LineBreakMode.NoWrap;
        controlGrid.Children.Add(AdvInterval);
        AdvIntervalPicker.AutomationId = "AdvInterval";
        Grid.SetRow(AdvIntervalPicker, 0);
        Grid.SetColumn(AdvIntervalPicker, 1);
        AdvIntervalPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
        AdvIntervalPicker.SetValue(CustomPicker.ImageProperty, "arrow_down");
        controlGrid.Children.Add(AdvIntervalPicker);

        Grid.SetRow(TransmitPower, 1);
        Grid.SetColumn(TransmitPower, 0);
        TransmitPower.AutomationId = "TransmitPower";
        TransmitPower.Text = (string)new TranslateExtension { Format = "(dBm)", Text = "transmit_power" }.ProvideValue(null);
        TransmitPower.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        TransmitPower.TextColor = Colors.Black;
        TransmitPower.HorizontalOptions = LayoutOptions.FillAndExpand;
        TransmitPower.VerticalOptions = LayoutOptions.Center;
        TransmitPower.VerticalTextAlignment = TextAlignment.Center;
        TransmitPower.LineBreakMode = LineBreakMode.WordWrap;
        controlGrid.Children.Add(TransmitPower);
        Grid.SetRow(TransmitPicker, 1);
        Grid.SetColumn(TransmitPicker, 1);
        TransmitPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
        TransmitPicker.AutomationId = "TransmitPower";
        TransmitPicker.SetValue(CustomPicker.ImageProperty, "arrow_down");
        controlGrid.Children.Add(TransmitPicker);

        Grid.SetRow(ACCRMSInterval, 2);
        Grid.SetColumn(ACCRMSInterval, 0);
        ACCRMSInterval.AutomationId = "AccRMSIntervalLabel";
        ACCRMSInterval.Text = (string)new TranslateExtension { Format = "(s)", Text = "acc_rms" }.ProvideValue(null);
        ACCRMSInterval.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        ACCRMSInterval.TextColor = Colors.Black;
        ACCRMSInterval.VerticalOptions = LayoutOptions.Center;
        ACCRMSInterval.HorizontalOptions = LayoutOptions.FillAndExpand;
        ACCRMSInterval.VerticalTextAlignment = TextAlignment.Center;
        ACCRMSInterval.LineBreakMode = LineBreakMode.WordWrap;
        controlGrid.Children.Add(ACCRMSInterval);
        Grid.SetRow(RMSPicker, 2);
        Grid.SetColumn(RMSPicker, 1);
        RMSPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
        RMSPicker.AutomationId = "RMSIntervalPicker";
        RMSPicker.HeightRequest = 10.0;
        RMSPicker.SetValue(CustomPicker.ImageProperty, "arrow_down");
        controlGrid.Children.Add(RMSPicker);

        Grid.SetRow(AccMinMaxInterval, 3);
        Grid.SetColumn(AccMinMaxInterval, 0);
        AccMinMaxInterval.Text = (string)new TranslateExtension { Format = "(s)", Text = "acc_min_max" }.ProvideValue(null);
        AccMinMaxInterval.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        AccMinMaxInterval.AutomationId = "AccMinMaxLabel";
        AccMinMaxInterval.TextColor = Colors.Black;
        AccMinMaxInterval.VerticalOptions = LayoutOptions.Center;
        AccMinMaxInterval.HorizontalOptions = LayoutOptions.FillAndExpand;
        AccMinMaxInterval.VerticalTextAlignment = TextAlignment.Center;
        AccMinMaxInterval.LineBreakMode = LineBreakMode.WordWrap;
        controlGrid.Children.Add(AccMinMaxInterval);
        Grid.SetRow(MinMaxPicker, 3);
        Grid.SetColumn(MinMaxPicker, 1);
        MinMaxPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
        MinMaxPicker.AutomationId = "AdvIntervalLabel";
        MinMaxPicker.SetValue(CustomPicker.ImageProperty, "arrow_down");
        controlGrid.Children.Add(MinMaxPicker);

        Grid.SetRow(AccMeterODR, 4);
        Grid.SetColumn(AccMeterODR, 0);
        AccMeterODR.Text = (string)new TranslateExtension { Format = "(Hz)", Text = "acc_meter_odr" }.ProvideValue(null);
        AccMeterODR.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        AccMeterODR.TextColor = Colors.Black;
        AccMeterODR.VerticalOptions = LayoutOptions.Center;
        AccMeterODR.HorizontalOptions = LayoutOptions.FillAndExpand;
        AccMeterODR.VerticalTextAlignment = TextAlignment.Center;
        AccMeterODR.LineBreakMode = LineBreakMode.WordWrap;
        controlGrid.Children.Add(AccMeterODR);
        Grid.SetRow(ODRPicker, 4);
        Grid.SetColumn(ODRPicker, 1);
        ODRPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
        ODRPicker.SetValue(CustomPicker.ImageProperty, "arrow_down");
        controlGrid.Children.Add(ODRPicker);

        Grid.SetRow(AccMeterFs, 5);
        Grid.SetColumn(AccMeterFs, 0);
        AccMeterFs.AutomationId = "AccMeterLabel";
        AccMeterFs.Text = (string)new TranslateExtension { Format = "(G)", Text = "acc_meter_fs" }.ProvideValue(null);
        AccMeterFs.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        AccMeterFs.TextColor = Colors.Black;
        AccMeterFs.VerticalOptions = LayoutOptions.Center;
        AccMeterFs.HorizontalOptions = LayoutOptions.FillAndExpand;
        AccMeterFs.VerticalTextAlignment = TextAlignment.Center;
        AccMeterFs.LineBreakMode = LineBreakMode.WordWrap;
        controlGrid.Children.Add(AccMeterFs);
        Grid.SetRow(FSPicker, 5);
        Grid.SetColumn(FSPicker, 1);
        FSPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
        FSPicker.AutomationId = "FSPicker";
        FSPicker.SetValue(CustomPicker.ImageProperty, "arrow_down");
        controlGrid.Children.Add(FSPicker);
        ConfigDataLayout.Children.Add(controlGrid);

        SetConfigLabel.AutomationId = "SetConfigLabel";
        SetConfigLabel.Margin = new Thickness(16.0, 0.0, 0.0, 0.0);
        SetConfigLabel.HorizontalTextAlignment = TextAlignment.Center;
        SetConfigLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
        SetConfigLabel.VerticalOptions = LayoutOptions.EndAndExpand;
        SetConfigLabel.Text = (string)new TranslateExtension { Text = "place_beacon_configure" }.ProvideValue(null);
        SetConfigLabel.FontSize = 20.0;
        SetConfigLabel.TextColor = Colors.Red;
        SetConfigLabel.IsVisible = true;
        ConfigDataLayout.Children.Add(SetConfigLabel);
        RootLayout.Children.Add(ConfigDataLayout);
        this.Content = RootLayout;
    }

    /// <summary>
    /// Loads the rows of BeaconInfoListView: the parameter name and its value side by side.
    /// </summary>
    private class BeaconInfoTemplateLoader
    {
        public object[] parentValues;
        public BeaconDetailsPage root;

        /// <summary>
        /// The DataTemplate calls this for each cell it creates, and every call builds a new grid
        /// and labels, so no view is shared between rows.
        /// </summary>
        public object LoadDataTemplate()
        {
            var grid = new Grid { StyleId = "ListItem", HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(16, 8, 8, 8), BackgroundColor = Colors.White};
            // Two star columns split the row width equally between name and value.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var parameterName = new Label
            {
                StyleId = "Parameter",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                AutomationId = "ParameterName",
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap
            };
            Grid.SetColumn(parameterName, 0);
            // Items must expose properties named exactly ParameterName and Value; a mismatch
            // leaves the label blank without an error.
            parameterName.SetBinding(Label.TextProperty, "ParameterName");
            grid.Children.Add(parameterName);

            var value = new Label()
            {
                StyleId = "Value",
                Margin = new Thickness(8, 0, 0, 0),
                AutomationId = "Value",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            // Column 1 is the value half of the two equal columns; its 8-unit left margin
            // separates it from the name.
            Grid.SetColumn(value, 1);
            value.SetBinding(Label.TextProperty, "Value");
            grid.Children.Add(value);

            // ListView templates must produce a cell, so the grid is wrapped in a ViewCell rather
            // than returned directly.
            return new ViewCell { View = grid };
        }
    }
}
