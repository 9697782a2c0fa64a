/*
 * True while the index is before the last item of the collection passed as the parameter, e.g.
 * index 2 of 4 items is true and index 3 is false.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Common
{
    public class RightNavigationVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int index && parameter is ICollection items && index < items.Count - 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
