/*
 * Builds a condiment group header as a flat, square-cornered frame with a one-unit padding, which
 * lets the shared Border color show as an outline around a styled label that displays the group's
 * Key.
 */
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class ProductView : ContentView
    {
        private object LoadCondimentGroupHeaderTemplate()
        {
            {
                //Template
                Frame frame = new Frame()
                {
                    BorderColor = (Color)Application.Current.Resources["Border"],
                    CornerRadius = 0,
                    Padding = new Thickness(1),
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                Label titleLabel = new Label()
                {
                    Style = (Style)Application.Current.Resources["LabelCondimentTitle"],
                };
                // The label binds to Key on its binding context, so a context without a Key
                // property leaves the header text blank.
                titleLabel.SetBinding(Label.TextProperty, "Key");

                frame.Content = titleLabel;

                return frame;
            }
        }
    }
}
