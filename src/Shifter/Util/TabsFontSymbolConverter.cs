using System.Globalization;

namespace Shifter.Util
{
    /// <summary>
    /// Turns a TabsFontIconSymbols value (or its code point as an int) into the one-character
    /// string that shows that glyph in the icon font.
    /// </summary>
    public class TabsFontSymbolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? "" : char.ConvertFromUtf32(System.Convert.ToInt32(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
