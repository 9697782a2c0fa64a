/*
 * Builds, in code, the visual cell for one product row: a framed, single-row grid showing the
 * item's description, its price caption and a checkbox. Colours and label styles come from the
 * application's resource dictionary, and the labels bind to properties of whatever item becomes
 * the cell's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class ProductView : ContentView
    {

        /// <summary>
        /// Returns a fresh ViewCell on each call, so every row gets its own controls. A missing
        /// resource key or a value of the wrong type fails at the casts below.
        /// </summary>
        private object LoadProductItemTemplate()
        {
            var descriptionLabel = new Label
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LabelProductDetail"]
            };
            // Column 1 is the star column, so the description takes whatever width the fixed
            // columns leave.
            Grid.SetColumn(descriptionLabel, 1);
            // Resolved against each cell's binding context, so the item must expose Description.
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));

            var priceLabel = new Label
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LabelProductDetailPrice"]
            };
            Grid.SetColumn(priceLabel, 2);
            priceLabel.SetBinding(Label.TextProperty, new Binding("PriceCaption"));

            // InputTransparent lets taps pass through to the cell rather than toggling the box.
            // IsChecked has no binding here.
            var checkBox = new Syncfusion.XForms.Buttons.SfCheckBox
            {
                IsChecked = false,
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.End,
                CornerRadius = 10,
                Scale = 1,
                CheckedColor = (Color)Application.Current.Resources["CheckboxCheckedColor"],
                UncheckedColor = (Color)Application.Current.Resources["CheckboxUnheckedColor"],
            };
            Grid.SetColumn(checkBox, 3);

            // Columns 0 and 4 are one-unit edge spacers and hold no children.
            return new ViewCell
            {
                View = new Frame
                {
                    BorderColor = (Color)Application.Current.Resources["Border"],
                    BackgroundColor = (Color)Application.Current.Resources["ProductDetailDefaultColor"],
                    CornerRadius = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(1),
                    Content = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        WidthRequest = 400,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        RowDefinitions = {
                                new RowDefinition {Height = GridLength.Star}
                            },
                        ColumnDefinitions = {
                                new ColumnDefinition { Width = new GridLength(1) },
                                new ColumnDefinition { Width = GridLength.Star },
                                new ColumnDefinition { Width = new GridLength(60)},
                                new ColumnDefinition { Width = new GridLength(30) },
                                new ColumnDefinition { Width = new GridLength(1) },

                            },
                        Children = {
                                descriptionLabel,
                                priceLabel,
                                checkBox
                            },
                    }
                }
            };
        }
    }
}
