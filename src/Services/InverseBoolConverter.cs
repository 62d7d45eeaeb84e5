/*
 * Negates a boolean in both directions, so Convert and ConvertBack are identical; a null or
 * non-bool value throws at the cast.
 */
using System;
using System.Globalization;

namespace Beldetro.Services
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
