/*
 * Returns true only when the bound value is an int above zero; any other value gives false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Common
{
    public class LeftNavigationVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int index && index > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
