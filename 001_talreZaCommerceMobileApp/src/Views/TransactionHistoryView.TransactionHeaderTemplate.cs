/*
 * Builds a header template that shows the label "Transaction" inside a bordered, centered grid.
 * Colors and styles come from FindViewResource. That method checks the view's own resources first
 * and then the application's. The class also exposes transaction dictionaries, a query string and
 * a gesture handler as settable properties.
 */
using System.Collections.Generic;

using Xamarin.Forms;

using Syncfusion.SfDataGrid.XForms;
using talreZa.Commerce.Mobile.App.ViewModels;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Common;

using Syncfusion.XForms.Buttons;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class TransactionHistoryView : ContentView
    {
        public Dictionary<string, Models.TransactionModel> LastTransactions { get; set; }
        public Dictionary<string, Models.TransactionModel> SkeletonLastTransactions { get; set; }
        public string cashiertransactionChangesQuery { get; set; }
        public DataGridGestureHandler DataGridGestureHandler { get; set; }

        private DataTemplate CreateTransactionHeaderTemplate()
        {
            // The factory runs each time the template is inflated, so every header gets its own
            // label, grid and border rather than sharing instances.
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Text = "Transaction",
                    Style = (Style)FindViewResource("TransactionGridHeader"),
                    BackgroundColor = (Color)FindViewResource("BackgroundSelected")
                };
                // Column 0 is the 10-unit spacer defined below, so placing the label in column 1
                // leaves a fixed gap before the text.
                Grid.SetRow(headerLabel, 0);
                Grid.SetColumn(headerLabel, 1);

                var headerGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)FindViewResource("BackgroundSelected")
                };
                headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                headerGrid.Children.Add(headerLabel);

                // The 1-unit padding leaves a thin strip of the Border color visible around the
                // header grid, drawing an outline.
                var border = new StackLayout
                {
                    BackgroundColor = (Color)FindViewResource("Border"),
                    Padding = new Thickness(1)
                };
                border.Children.Add(headerGrid);
                return border;
            });
        }

        /// <summary>
        /// A key found in this view's Resources wins over an application-level entry with the same
        /// key. Application.Current.Resources is consulted only when the view has no match.
        /// </summary>
        private object FindViewResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
