using System.Globalization;

namespace Shifter.Util
{
    /// <summary>
    /// Gives a device row's icon glyph from whether the device is connected.
    /// </summary>
    public class DeviceIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var symbol = value is true ? TabsFontIconSymbols.DeviceConnected : TabsFontIconSymbols.DeviceDisconnected;
            return char.ConvertFromUtf32((int)symbol);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
