/*
 * Maps a true expanded flag to a down-arrow image, and false, null or any non-bool value to a
 * right-arrow image; it converts one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Common
{
    public class BoolToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile(value is bool expanded && expanded ? "arrow_down.png" : "arrow_right.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
