/*
 * Binding converter that shows TrueColor for a true value and FalseColor for false. The unboxing
 * cast throws on null or non-bool input, and ConvertBack always returns false.
 */
using System.Globalization;

namespace Shifter.Util
{
    internal class BoolToColorConverter : IValueConverter
    {
        public Color TrueColor { get; set; }
        public Color FalseColor { get; set; }
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (!(bool)value!)
                return FalseColor;
            else
                return TrueColor;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return false;
        }
    }
}
