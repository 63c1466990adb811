using Android.Bluetooth;
using Shifter.Util;
using Shifter.ViewModels;
using S = Shifter.Strings;

namespace Shifter.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BeaconDetailsPage : TBBasePage
{
    /// <summary>
    /// Recomputed on every read.
    /// </summary>
    string timestamp => (DateTime.Now.ToShortTimeString() + "  " + DateTime.Now.ToShortDateString() + "  ");

    public BeaconDetailsPage()
    {
        InitializeComponent();
        _logger = DependencyService.Get<ILogger>();
        viewModel = new BeaconDetailsViewModel();
        BindingContext = viewModel;

        var template = new DataTemplate(() =>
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
            Grid.SetColumn(value, 1);
            value.SetBinding(Label.TextProperty, "Value");
            grid.Children.Add(value);

            return new ViewCell { View = grid };
        });
        ItemList.ItemTemplate = template;
    }

    /// <summary>
    /// async void because the override's signature is fixed; the caller does not wait for the load.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The view model loads for the address it holds, so copy it before GetBeacons; this runs
        // on every appearance, so returning to the page reloads.
        viewModel.deviceAddress = deviceAddress;
        await viewModel.GetBeacons();
    }
}
