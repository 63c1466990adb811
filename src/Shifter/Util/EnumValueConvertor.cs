using System.Globalization;
using Shifter.DependencyInterface;
using ShifterApp.Helpers;

namespace Shifter.Util
{
    /// <summary>
    /// Shows an enum member by its translated label ("&lt;EnumType&gt;_&lt;member&gt;"); no value gives "".
    /// </summary>
    public class EnumValueConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? "" : ServiceHelper.GetService<ICommonUtil>().GetLabel(value.GetType(), value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
