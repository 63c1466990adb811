/*
 * Builds the vehicle summary page in code. A blue header shows the vehicle name and type. Below
 * it, a scrolling summary groups labelled values under make and model, guidance and measurements
 * headings. A fixed bar holds the cancel, delete and edit buttons. Most rows come from static
 * helpers that create a heading, caption, bound value and unit label and stack them horizontally.
 * Values bind to paths under NewVehicle and NewVehicleModel, some through the enum or string
 * converters. The axle and tow hitch captions start without text, and the tow hitch, three-point
 * hitch and track spacing rows start hidden.
 */
using Microsoft.Maui.Layouts;
using Shifter.Util;
using Shifter.ViewModels;
using ShifterApp.Translation;

namespace Shifter.Views;

public partial class VehicleSummaryPage : TBBasePage
{
    /// <summary>
    /// The axle, tow hitch, three-point hitch and track spacing rows are kept as fields so their
    /// visibility and caption text can be changed after construction.
    /// </summary>
    private StackLayout RootLayout, HeaderLayout, VehicleInfoLayout, SummaryLayout, IMUYawLayout, SummaryAxleLayout, SummaryTowHitchLayout,
        SummaryThreePointHitchLayout, SummaryTrackSpacingLayout;
    private Image DeviceIcon;
    private Label VehicleNameLabel, VehicleTypeLabel, AxleLabel, SummaryTowHitchLabel, SummaryThreePointHitchLabel, SummaryTrackSpacingLabel;
    /// <summary>
    /// DataLayout gives the scroll view a star row and ButtonLayout an auto row, so only the
    /// summary scrolls while the buttons stay at the bottom.
    /// </summary>
    private Grid DataLayout, ButtonLayout;
    /// <summary>
    /// Columns are 1 : 1.1 : 1. With 320 units of width, 16 of padding and two 6-unit gaps leave
    /// 292, which gives about 94.2 for Cancel and Edit and 103.6 for Delete.
    /// </summary>
    private Button Cancel, Delete, Edit;

    /// <summary>
    /// Builds the page in code: page-level bindings resolve against VehicleSummaryViewModel, which
    /// is set as BindingContext before any child is created, so every child binding inherits it.
    /// </summary>
    private void InitializeComponent()
    {
        var valueConverter = new EnumValueConvertor();
        var stringConverter = new StringValueConvertor();

        var resources = new ResourceDictionary();
        resources.Add("TabsFontSize", new OnPlatform<double>
        {
            Platforms = { new On { Platform = new List<string> { "Android" }, Value = "65" } }
        });
        resources.Add("ColorConverter", new BoolToColorConverter
        {
            FalseColor = Colors.Gray,
            TrueColor = Color.FromArgb("#00437B")
        });
        resources.Add("ValueConverter", valueConverter);
        resources.Add("StringConverter", stringConverter);
        Resources = resources;

        Title = ResourceLoader.Instance["vehicle_summary"];
        AutomationId = "Vehicle Summary";
        this.SetBinding(TBBasePage.IsProgressIndicatorLayoutProperty, "IsProgressIndicatorLayout");
        this.SetBinding(TBBasePage.UpdateProgressValueProperty, "UpdateProgressValue");
        this.SetBinding(TBBasePage.TextProperty, "IndicatorText");
        this.SetBinding(TBBasePage.UpdateProgressProperty, "UpdateProgress");
        this.SetBinding(TBBasePage.IsActivityIndicatorLayoutProperty, "IsActivityIndicatorLayout");
        this.SetBinding(TBBasePage.IsActivityIndicatorProperty, "IsActivityIndicator");
        this.SetBinding(TBBasePage.IsShowSnackBarProperty, "IsShowSnackBar");
        this.SetBinding(TBBasePage.TextColorProperty, "TextColor");
        this.SetBinding(TBBasePage.SnackBarMessageProperty, "SnackBarMessage");
        this.SetBinding(TBBasePage.SnackBarBgColorProperty, "SnackBarBgColor");
        BindingContext = new VehicleSummaryViewModel();

        RootLayout = new StackLayout
        {
            BackgroundColor = Colors.White,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Vertical,
            Spacing = 0,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        // Header with vehicle name and type
        HeaderLayout = new StackLayout
        {
            BackgroundColor = Color.FromArgb("#055795"),
            Orientation = StackOrientation.Horizontal,
            Padding = new Thickness(20)
        };
        DeviceIcon = new Image
        {
            Aspect = Aspect.AspectFit,
            Source = ImageSource.FromFile("shifter_icon_white.png"),
            VerticalOptions = LayoutOptions.Center,
            AutomationId = "DeviceIcon"
        };
        HeaderLayout.Children.Add(DeviceIcon);
        VehicleInfoLayout = new StackLayout
        {
            Margin = new Thickness(16, 0, 0, 0),
            Orientation = StackOrientation.Vertical
        };
        VehicleNameLabel = new Label { AutomationId = "VehicleName", TextColor = Colors.White };
        VehicleNameLabel.SetBinding(Label.TextProperty, "NewVehicle.Name");
        VehicleInfoLayout.Children.Add(VehicleNameLabel);
        VehicleTypeLabel = new Label { TextColor = Colors.White, AutomationId = "VehicleType" };
        VehicleTypeLabel.SetBinding(Label.TextProperty, new Binding("NewVehicleModel.Type", converter: valueConverter));
        VehicleInfoLayout.Children.Add(VehicleTypeLabel);
        HeaderLayout.Children.Add(VehicleInfoLayout);
        RootLayout.Children.Add(HeaderLayout);

        DataLayout = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        DataLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        DataLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var scrollView = new ScrollView();
        Grid.SetRow(scrollView, 0);

        SummaryLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Vertical
        };

        // Make and model
        SummaryLayout.Children.Add(CreateHeading("VehicleMakeModelLable", "vehicle_make_model"));
        SummaryLayout.Children.Add(CreateRow(
            CreateCaption("VehicleMakeLabel", "vehicle_make"),
            CreateValue("Make", "NewVehicleModel.VehicleMake", valueConverter)));
        SummaryLayout.Children.Add(CreateRow(
            CreateCaption("SeriesLabel", "vehicle_series"),
            CreateValue("Series", "NewVehicleModel.VehicleSeries.name", null)));
        SummaryLayout.Children.Add(CreateRow(
            CreateCaption("ModelLabel", "model"),
            CreateValue("Model", "NewVehicleModel.Model", null)));

        var optionsGrid = new Grid
        {
            ColumnSpacing = 0,
            Margin = new Thickness(16, 8, 16, 8),
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        optionsGrid.Children.Add(CreateGridCaption("VehicelOptionsLabel", "vehicle_options"));
        var vehicleOptions = CreateValue("VehicleOptions", "NewVehicleModel.VehicleOptions", valueConverter);
        Grid.SetColumn(vehicleOptions, 1);
        vehicleOptions.HorizontalTextAlignment = TextAlignment.End;
        optionsGrid.Children.Add(vehicleOptions);
        SummaryLayout.Children.Add(optionsGrid);

        SummaryLayout.Children.Add(CreateSeparator());

        // Guidance
        SummaryLayout.Children.Add(CreateHeading("GuidanceLabel", "guidance"));
        SummaryLayout.Children.Add(CreateRow(CreateCaption("AutopioltLabel", "autopilot")));

        var platformGrid = new Grid
        {
            Margin = new Thickness(16, 8, 16, 8),
            ColumnSpacing = 0,
            VerticalOptions = LayoutOptions.Center
        };
        platformGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        platformGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        platformGrid.Children.Add(CreateGridCaption("AutopilotPlatformLabel", "autopilot_platform"));
        var platformOptions = CreateValue("AutopilotPlatformOptions", "NewVehicleModel.AutopilotPlatformOptions", valueConverter);
        Grid.SetColumn(platformOptions, 1);
        platformOptions.HorizontalTextAlignment = TextAlignment.End;
        platformGrid.Children.Add(platformOptions);
        SummaryLayout.Children.Add(platformGrid);

        IMUYawLayout = CreateRow(
            CreateCaption("IMUYawAngleLabel", "imu_yaw_angle"),
            CreateValue("IMUYaw", "NewVehicle.PrimaryIMUYaw", stringConverter),
            CreateUnit("°"));
        SummaryLayout.Children.Add(IMUYawLayout);
        SummaryLayout.Children.Add(CreateRow(
            CreateCaption("IMUPitchAngleLabel", "imu_pitch_angle"),
            CreateValue("IMUPitch", "NewVehicle.PrimaryIMUPitch", stringConverter),
            CreateUnit("°")));
        SummaryLayout.Children.Add(CreateRow(
            CreateCaption("IMUYawRollLabel", "imu_roll_angle"),
            CreateValue("IMURoll", "NewVehicle.PrimaryIMURoll", stringConverter),
            CreateUnit("°")));

        SummaryLayout.Children.Add(CreateSeparator());

        // Measurements
        SummaryLayout.Children.Add(CreateHeading("MeasurementsLabel", "measurements"));
        SummaryLayout.Children.Add(CreateRow(
            CreateCaption("AntennaHeightLabel", "antenna_height"),
            CreateValue("AntennaHeight", "NewVehicle.AntennaHeight", stringConverter),
            CreateUnit("m")));
        SummaryLayout.Children.Add(CreateRow(
            CreateCaption("AntennaRightLeftLabel", "antenna_left_right_offset"),
            CreateValue("AntennaLeftRightOffset", "NewVehicle.AntennaLeftRightOffset", stringConverter),
            CreateUnit("m")));

        AxleLabel = CreateCaption("AxleLabel", null);
        SummaryAxleLayout = CreateRow(
            AxleLabel,
            CreateValue("AxleValue", "AxleValue", stringConverter),
            CreateUnit("m"));
        SummaryLayout.Children.Add(SummaryAxleLayout);

        SummaryLayout.Children.Add(CreateRow(
            CreateCaption("WheelbaseLabel", "wheelbase"),
            CreateValue("Wheelbase", "NewVehicle.Wheelbase", stringConverter),
            CreateUnit("m")));
        SummaryLayout.Children.Add(CreateRow(
            CreateCaption("WidthLaebel", "width"),
            CreateValue("Width", "NewVehicle.PhysicalWidth", stringConverter),
            CreateUnit("m")));

        SummaryTowHitchLabel = CreateCaption("SummaryTwoHitchLabel", null);
        SummaryTowHitchLayout = CreateRow(
            SummaryTowHitchLabel,
            CreateValue("TowHitch", "NewVehicle.FixedAxleToTowHitch", stringConverter),
            CreateUnit("m"));
        SummaryTowHitchLayout.IsVisible = false;
        SummaryLayout.Children.Add(SummaryTowHitchLayout);

        SummaryThreePointHitchLabel = CreateCaption("SummaryThreePointHitchLabel", "front_axle_hitch");
        var threePointHitch = CreateValue("ThreePointHitch", "NewVehicle.FixedAxleToThreePointHitch", stringConverter);
        threePointHitch.WidthRequest = 35;
        threePointHitch.LineBreakMode = LineBreakMode.NoWrap;
        SummaryThreePointHitchLayout = CreateRow(
            SummaryThreePointHitchLabel,
            threePointHitch,
            CreateUnit("m"));
        SummaryThreePointHitchLayout.IsVisible = false;
        SummaryLayout.Children.Add(SummaryThreePointHitchLayout);

        SummaryTrackSpacingLabel = CreateCaption("SummaryTrackSpacingLabel", "track_spacing");
        SummaryTrackSpacingLayout = CreateRow(
            SummaryTrackSpacingLabel,
            CreateValue("TrackSpacing", "NewVehicle.TrackSpacing", stringConverter),
            CreateUnit("m"));
        SummaryTrackSpacingLayout.IsVisible = false;
        SummaryLayout.Children.Add(SummaryTrackSpacingLayout);

        scrollView.Content = SummaryLayout;
        DataLayout.Children.Add(scrollView);

        // Buttons
        ButtonLayout = new Grid
        {
            ColumnSpacing = 6,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(8, 8, 8, 8)
        };
        Grid.SetRow(ButtonLayout, 1);
        ButtonLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55) });
        ButtonLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        ButtonLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
        ButtonLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        Cancel = CreateButton(Color.FromArgb("#9D9DA6"), 0, "CancelBtn", "Cancel");
        Cancel.Clicked += CancelBtnClicked;
        ButtonLayout.Children.Add(Cancel);

        Delete = CreateButton(Color.FromArgb("#055795"), 1, "DeleteBtn", "delete");
        Delete.Clicked += DeleteBtnClicked;
        ButtonLayout.Children.Add(Delete);

        Edit = CreateButton(Color.FromArgb("#055795"), 2, "EditBtn", "edit");
        Edit.Clicked += EditBtnClicked;
        ButtonLayout.Children.Add(Edit);

        DataLayout.Children.Add(ButtonLayout);
        RootLayout.Children.Add(DataLayout);

        Content = RootLayout;
    }

    private static Label CreateHeading(string automationId, string key)
    {
        // The text is looked up once through ResourceLoader.Instance when the label is built.
        return new Label
        {
            FontSize = 20,
            Margin = new Thickness(16, 8, 16, 8),
            HorizontalOptions = LayoutOptions.Start,
            HorizontalTextAlignment = TextAlignment.Center,
            AutomationId = automationId,
            Text = ResourceLoader.Instance[key],
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
    }

    private static Label CreateCaption(string automationId, string key)
    {
        var label = new Label
        {
            FontSize = 16,
            HorizontalOptions = LayoutOptions.Center,
            AutomationId = automationId,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Center
        };
        // A null key leaves the text empty so it can be set later, as the tow hitch caption is.
        if (key != null)
            label.Text = ResourceLoader.Instance[key];
        return label;
    }

    /// <summary>
    /// Pins the caption to column 0 so the value can take column 1 of the same grid.
    /// </summary>
    private static Label CreateGridCaption(string automationId, string key)
    {
        // The text is start-aligned so the caption hugs the left of column 0 while the value is
        // end-aligned in column 1.
        var label = new Label
        {
            FontSize = 16,
            HorizontalTextAlignment = TextAlignment.Start,
            TextColor = Colors.Black,
            AutomationId = automationId,
            Text = ResourceLoader.Instance[key],
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(label, 0);
        return label;
    }

    /// <summary>
    /// Value labels take EndAndExpand so, inside a horizontal row, they push past the caption and
    /// sit at the right edge, followed by the unit label when one is given.
    /// </summary>
    private static Label CreateValue(string automationId, string path, IValueConverter converter)
    {
        var label = new Label
        {
            FontSize = 16,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            AutomationId = automationId,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Center
        };
        // With a null converter the raw value is shown directly, as for the series name and model
        // string.
        label.SetBinding(Label.TextProperty, new Binding(path, converter: converter));
        return label;
    }

    /// <summary>
    /// Unit labels carry fixed text, such as m or °, and no binding.
    /// </summary>
    private static Label CreateUnit(string text)
    {
        return new Label
        {
            FontSize = 16,
            HorizontalOptions = LayoutOptions.Center,
            Text = text,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Center
        };
    }

    /// <summary>
    /// Children are added in argument order, so caption, value, unit appear left to right.
    /// </summary>
    private static StackLayout CreateRow(params View[] children)
    {
        // The 16-unit side margins match the headings, so captions line up under them.
        var row = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(16, 8, 16, 8),
            Orientation = StackOrientation.Horizontal
        };
        foreach (var child in children)
            row.Children.Add(child);
        return row;
    }

    private static BoxView CreateSeparator()
    {
        var separator = new BoxView
        {
            BackgroundColor = Color.FromArgb("#E1E1E1"),
            HeightRequest = 2,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        // This flag only has effect when the parent is an AbsoluteLayout; in the StackLayout used
        // here the fixed height of 2 decides the size.
        AbsoluteLayout.SetLayoutFlags(separator, AbsoluteLayoutFlags.HeightProportional);
        return separator;
    }

    /// <summary>
    /// Every button goes in row 0 of the button grid; column picks its slot (0 to 2).
    /// </summary>
    private static Button CreateButton(Color backgroundColor, int column, string automationId, string key)
    {
        var button = new Button
        {
            BackgroundColor = backgroundColor,
            AutomationId = automationId,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = ResourceLoader.Instance[key],
            TextTransform = TextTransform.Default,
            TextColor = Colors.White
        };
        Grid.SetColumn(button, column);
        Grid.SetRow(button, 0);
        return button;
    }
}
