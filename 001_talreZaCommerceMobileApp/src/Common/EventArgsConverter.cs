/*
 * Passes Syncfusion item-tapped and item-size event args through unchanged and returns the
 * converter parameter for any other value, so other events fall back to the parameter.
 */
using System;
using System.Globalization;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Common
{
    public class EventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ItemTappedEventArgs || value is QueryItemSizeEventArgs ? value : parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
