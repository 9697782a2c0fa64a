/*
 * Returns true only for a non-empty string URL that does not contain "default-image", so
 * placeholder images stay hidden.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Common
{
    public class ImageProductVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string url && !string.IsNullOrEmpty(url) && !url.Contains("default-image");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
