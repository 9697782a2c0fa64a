/*
 * Sizes a list to its content as item count times a fixed 50, e.g. 4 items give 200; a
 * non-collection value gives 0.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Common
{
    public class ProductListviewHeightConverter : IValueConverter
    {
        private const double _itemHeight = 50;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ICollection items ? items.Count * _itemHeight : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
