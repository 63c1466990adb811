/*
 * Shows a single white message label, and two bindable properties drive it through their change
 * callbacks. IsOpen sets visibility and SnackBarMessage sets the label text.
 */
namespace Shifter.Views;
/// <summary>
/// A bar that shows SnackBarMessage while IsOpen is true.
/// </summary>
public class SnackBar : ContentView
{
    /// <summary>
    /// The callback runs only when the value changes; the default false matches the constructor's
    /// IsVisible = false, so the bar starts hidden either way.
    /// </summary>
    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SnackBar), false,
        propertyChanged: (bindable, oldValue, newValue) => ((SnackBar)bindable).IsVisible = (bool)newValue);
    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    public static readonly BindableProperty SnackBarMessageProperty = BindableProperty.Create(nameof(SnackBarMessage), typeof(string), typeof(SnackBar), null,
        propertyChanged: (bindable, oldValue, newValue) => ((SnackBar)bindable).MessageLabel.Text = (string)newValue);
    public string SnackBarMessage
    {
        get => (string)GetValue(SnackBarMessageProperty);
        set => SetValue(SnackBarMessageProperty, value);
    }

    /// <summary>
    /// The field initializer creates the label before the constructor body runs, so it exists
    /// before any SnackBarMessage change can reach it.
    /// </summary>
    private readonly Label MessageLabel = new Label { TextColor = Colors.White, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(16, 0) };

    public SnackBar()
    {
        Content = MessageLabel;
        IsVisible = false;
    }
}
