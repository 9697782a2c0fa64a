using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class ProductView : ContentView
    {
        /// <summary>
        /// Row for a product that is already selected. It uses the same columns as
        /// LoadProductItemTemplate, but the check box starts checked.
        /// </summary>
        private ViewCell LoadSelectedProductItemTemplate()
        {
            var frame = new Frame
            {
                CornerRadius = 0f,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = (Color)FindResource("Border"),
                BackgroundColor = (Color)FindResource("ProductDetailDefaultColor"),
                Padding = new Thickness(1d)
            };

            var grid = new Grid
            {
                BackgroundColor = Color.Transparent,
                WidthRequest = 400d,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // Column widths 1, star, 60, 30 and 1 match the other product and condiment rows.
            // Change them together so the price and check box columns stay aligned.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });

            var descriptionLabel = new Label();
            Grid.SetColumn(descriptionLabel, 1);
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            descriptionLabel.Style = (Style)FindResource("LabelProductDetail");
            grid.Children.Add(descriptionLabel);

            var priceLabel = new Label();
            Grid.SetColumn(priceLabel, 2);
            priceLabel.SetBinding(Label.TextProperty, "PriceCaption");
            priceLabel.Style = (Style)FindResource("LabelProductDetailPrice");
            grid.Children.Add(priceLabel);

            // IsChecked is fixed to true with no binding, and taps pass through, so the box marks
            // the row as chosen whatever the data says.
            var checkBox = new SfCheckBox
            {
                IsChecked = true,
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.End,
                CornerRadius = 10d,
                Scale = 1d
            };
            Grid.SetColumn(checkBox, 3);
            checkBox.CheckedColor = (Color)FindResource("CheckboxCheckedColor");
            checkBox.UncheckedColor = (Color)FindResource("CheckboxUnheckedColor");
            grid.Children.Add(checkBox);

            frame.Content = grid;

            return new ViewCell { View = frame };
        }
    }
}
