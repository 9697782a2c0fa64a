/*
 * Builds the header cell for the amount column of a transaction grid as a data template, styled
 * from resources looked up by key. Each time the template is instantiated, it creates a fresh
 * label inside a two-column grid inside a padded stack layout. Every style and color is resolved
 * through FindTemplateResource at that moment, trying the view's own resources before the
 * application's.
 */
namespace talreZa.Commerce.Mobile.App.Views {
    public partial class TransactionHistoryView : Xamarin.Forms.ContentView {
        private Xamarin.Forms.DataTemplate CreateAmountHeaderTemplate() {
            // The factory runs once per instantiation, so headers never share controls. A missing
            // key throws here rather than when the template is created.
            return new Xamarin.Forms.DataTemplate(() => {
                Xamarin.Forms.Label header = new Xamarin.Forms.Label {
                    Text = "Amount",
                    Style = (Xamarin.Forms.Style)FindTemplateResource("TransactionGridHeader"),
                    BackgroundColor = (Xamarin.Forms.Color)FindTemplateResource("BackgroundSelected")
                };
                // Column 1 is the star column; column 0 is a fixed 5-unit gap that indents the
                // label.
                Xamarin.Forms.Grid.SetColumn(header, 1);

                Xamarin.Forms.Grid grid = new Xamarin.Forms.Grid {
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                    BackgroundColor = (Xamarin.Forms.Color)FindTemplateResource("BackgroundSelected")
                };
                grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = Xamarin.Forms.GridLength.Star });
                grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(5d) });
                grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Star });
                grid.Children.Add(header);

                // The 1-unit padding on all four sides lets the Border color show around the grid
                // as a thin frame.
                Xamarin.Forms.StackLayout border = new Xamarin.Forms.StackLayout {
                    BackgroundColor = (Xamarin.Forms.Color)FindTemplateResource("Border"),
                    Padding = new Xamarin.Forms.Thickness(1d, 1d, 1d, 1d)
                };
                border.Children.Add(grid);
                return border;
            });
        }

        private object FindTemplateResource(string key) {
            object value;
            // View-level resources win over application resources with the same key.
            if (Resources != null && Resources.TryGetValue(key, out value)) {
                return value;
            }
            if (Xamarin.Forms.Application.Current != null && Xamarin.Forms.Application.Current.Resources != null && Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            // Reached when neither dictionary holds the key or is available.
            throw new System.Collections.Generic.KeyNotFoundException(string.Concat("StaticResource not found for key ", key));
        }
    }
}
