/*
 * Builds a DataTemplate whose factory makes a new two-row grid with a centered "Receipt" title
 * each time it is instantiated, and styles that title by a key lookup that checks the view's own
 * resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Forms.Internals;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class TransactionHistoryView : ContentView
    {
        private DataTemplate CreateReceiptPopupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { AutomationId = "ReceiptPopup" };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // Star heights split the grid 1:9, so the title's row gets nine tenths of the
                // height.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(9, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var titleLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetRow(titleLayout, 1);
                Grid.SetColumn(titleLayout, 0);

                var titleLabel = new Label
                {
                    Text = "Receipt",
                    Style = FindStyle("LabelAccessCodeTitle")
                };
                titleLayout.Children.Add(titleLabel);

                grid.Children.Add(titleLayout);
                return grid;
            });
        }

        /// <summary>
        /// Returns null when neither dictionary holds the key, so the label then gets no explicit
        /// style; a non-Style value under the key makes the cast throw.
        /// </summary>
        private Style FindStyle(string key)
        {
            // A key found here wins over the same key in the application's resources.
            if (Resources != null && Resources.TryGetValue(key, out var localValue))
            {
                return (Style)localValue;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return (Style)appValue;
            }

            return null;
        }
    }
}
