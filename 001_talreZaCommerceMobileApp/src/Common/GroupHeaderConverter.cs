/*
 * Reads one field from the first cart item of a Syncfusion group for the group header, choosing
 * the field by the parameter string.
 */
using System;
using System.Globalization;
using System.Linq;
using Syncfusion.DataSource.Extensions;
using talreZa.Commerce.Mobile.App.Models;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Common
{
    public class GroupHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null for a non-group, for a group with no CartItemModel items, or for an
            // unknown parameter.
            var item = (value as GroupResult)?.Items.OfType<CartItemModel>().FirstOrDefault();
            if (item == null)
                return null;

            switch (parameter as string)
            {
                case "quantity":
                    return item.Quantity.ToString();
                case "productname":
                    return item.Description;
                case "itemtotal":
                    // Adds thousands separators and two decimals, e.g. 1234.5 becomes "$1,234.50"
                    // in a culture that uses comma and point.
                    return "$" + item.ItemTotal.ToString("###,##0.00");
                case "cartitemid":
                    return item.ID.ToString();
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
