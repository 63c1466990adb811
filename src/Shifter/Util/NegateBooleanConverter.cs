/*
 * Inverts a bool for bindings in both directions.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Xaml;
using Shifter.Models;
using Microsoft.Maui.Controls.Shapes;

namespace Shifter.Util
{
    public class NegateBooleanConverter : IValueConverter
    {
        /// <summary>
        /// The value is cast directly, so a null or non-bool value throws; ConvertBack applies the
        /// same negation, so a two-way binding round-trips.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
