/*
 * Builds the "Receipt #" column header for the transaction history grid as a template, so each use
 * creates a new tinted grid with a label, wrapped in a bordered stack. Colors and the label style
 * are looked up by key, first in the view's own resources and then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talreZa.Commerce.Mobile.App.ViewModels;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.PopupLayout;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class TransactionHistoryView : ContentView
    {
        private DataTemplate CreateReceiptHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)FindResource("BackgroundSelected")
                };
                headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // The fixed 10-unit first column stays empty, indenting the label placed in the
                // star-sized second column.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var receiptLabel = new Label
                {
                    Text = "Receipt #",
                    Style = (Style)FindResource("TransactionGridHeader"),
                    BackgroundColor = (Color)FindResource("BackgroundSelected")
                };
                Grid.SetColumn(receiptLabel, 1);
                headerGrid.Children.Add(receiptLabel);

                // The one-unit padding lets the Border-colored stack show around the header grid
                // as a thin outline.
                return new StackLayout
                {
                    BackgroundColor = (Color)FindResource("Border"),
                    Padding = new Thickness(1),
                    Children = { headerGrid }
                };
            });
        }

        /// <summary>
        /// View resources win over application resources with the same key, and a key found in
        /// neither returns null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
