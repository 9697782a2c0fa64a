/*
 * Finds an item's position among its siblings in an SfListView passed as the converter parameter,
 * then lets subclasses turn the index and whether it is last into a color or a Thickness. A group
 * is compared with the other groups. A plain item is compared with the items of its own group, or
 * with all display items when no group holds it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
using talreZa.Commerce.Mobile.App.Models;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Common
{
    public abstract class ListViewIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dataSource = (parameter as SfListView)?.DataSource;
            var groups = dataSource?.Groups.Cast<GroupResult>().ToList() ?? new List<GroupResult>();
            // Example: with groups [A, B] and B holding [x, y, z], value y gives index 1 and
            // isLast false.
            var siblings = value is GroupResult
                ? groups.Cast<object>().ToList()
                : groups.Select(g => g.Items.Cast<object>().ToList()).FirstOrDefault(g => g.Contains(value))
                    ?? dataSource?.DisplayItems.Cast<object>().ToList()
                    ?? new List<object>();
            // A value that is not found gives -1, and an empty sibling list then also makes isLast
            // true.
            var index = siblings.IndexOf(value);
            return Convert(value, index, index == siblings.Count - 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        protected abstract object Convert(object value, int index, bool isLast);
    }

    public class ListViewIndexToColorConverter : ListViewIndexConverter
    {
        protected override object Convert(object value, int index, bool isLast)
        {
            // Even indexes are white; odd ones use the CatalogItemAlternate resource, or light
            // gray when that resource is missing.
            if (index % 2 == 0)
                return Color.White;
            return Application.Current.Resources.TryGetValue("CatalogItemAlternate", out var color) ? color : Color.LightGray;
        }
    }

    public class ListViewIndexToPaddingConverter : ListViewIndexConverter
    {
        protected override object Convert(object value, int index, bool isLast)
        {
            // Adds 5 at the top for the first item and 5 at the bottom for the last; every other
            // item gets 0 in both places.
            return new Thickness(10, index == 0 ? 5 : 0, 10, isLast ? 5 : 0);
        }
    }

    public class ListViewIndexToMarginGroupHeaderConverter : ListViewIndexConverter
    {
        protected override object Convert(object value, int index, bool isLast)
        {
            return new Thickness(0, index == 0 ? 0 : 10, 0, 0);
        }
    }

    public class ListViewIndexToMarginCartItemConverter : ListViewIndexConverter
    {
        protected override object Convert(object value, int index, bool isLast)
        {
            return new Thickness(0, index == 0 ? 0 : 1, 0, 0);
        }
    }

    public class ListViewIndexToCornerRadiusGroupConverter : ListViewIndexConverter
    {
        protected override object Convert(object value, int index, bool isLast)
        {
            // The third and fourth values drop from 10 to 0 when any item in the group has a
            // condiment name.
            var hasCondiments = (value as GroupResult)?.Items.OfType<CartItemModel>().Any(x => !string.IsNullOrEmpty(x.CondimentName)) ?? false;
            return new Thickness(10, 10, hasCondiments ? 0 : 10, hasCondiments ? 0 : 10);
        }
    }

    public class ListViewIndexToCornerRadiusCondimentConverter : ListViewIndexConverter
    {
        protected override object Convert(object value, int index, bool isLast)
        {
            // Only the last sibling gets 10 in the third and fourth values.
            return new Thickness(0, 0, isLast ? 10 : 0, isLast ? 10 : 0);
        }
    }
}
