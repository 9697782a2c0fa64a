/*
 * Builds the cell views for two grid templates, one showing a bound total amount and one showing a
 * plain selected-state fill. Each wraps its content in an outer StackLayout whose border-coloured
 * background shows through a one-unit padding, drawing a thin frame around the inner view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using talreZa.Commerce.Mobile.App.Common;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Syncfusion.DataSource;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class TransactionHistoryView : ContentView
    {
        private DataTemplate CreateTotalAmountTemplate()
        {
            // The lambda is stored, not run here, so the view tree below is built anew each time
            // the template creates content.
            return new DataTemplate(() =>
            {
                var border = new StackLayout
                {
                    BackgroundColor = (Color)FindStaticResource("Border"),
                    Padding = new Thickness(1d, 1d, 1d, 1d)
                };

                var grid = new Grid
                {
                    BackgroundColor = (Color)FindStaticResource("BackgroundPrimary"),
                    HeightRequest = 70d,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // Fixed 2-unit rows and 1-unit columns surround two equal star rows and one star
                // column. With the 70 height request, 70 - 4 = 66 is split 33/33 between the star
                // rows.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });

                var totalAmountLabel = new Label();
                // Row 1, column 1 is the upper star cell, so the label fills the top half and row
                // 2 stays empty.
                Grid.SetRow(totalAmountLabel, 1);
                Grid.SetColumn(totalAmountLabel, 1);
                // The path is resolved against the view's binding context, so that object needs a
                // TotalAmount property.
                totalAmountLabel.SetBinding(Label.TextProperty, "TotalAmount");
                totalAmountLabel.Style = (Style)FindStaticResource("TransactionGridLabel");

                grid.Children.Add(totalAmountLabel);
                border.Children.Add(grid);
                return border;
            });
        }

        private DataTemplate CreateSelectionTemplate()
        {
            return new DataTemplate(() =>
            {
                var border = new StackLayout
                {
                    BackgroundColor = (Color)FindStaticResource("Border"),
                    Padding = new Thickness(1d, 1d, 1d, 1d)
                };

                // Zero padding and fill options let the selected colour cover the whole area
                // inside the frame.
                var selection = new StackLayout
                {
                    BackgroundColor = (Color)FindStaticResource("BackgroundSelected"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0d),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                border.Children.Add(selection);
                return border;
            });
        }
    }
}
