using System.Globalization;

namespace Shifter.Util
{
    /// <summary>
    /// Shows a number with at most two decimals, for example 2.5 as "2.5" and 1.23456 as "1.23".
    /// </summary>
    public class StringValueConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? "" : string.Format(culture, "{0:0.##}", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
