namespace Shifter.Controls;
/// <summary>
/// A picker that shows the image named by Image as its drop-down arrow.
/// </summary>
public class CustomPicker : Picker
{
    public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(CustomPicker), string.Empty);

    public string Image
    {
        get => (string)GetValue(ImageProperty);
        set => SetValue(ImageProperty, value);
    }
}
