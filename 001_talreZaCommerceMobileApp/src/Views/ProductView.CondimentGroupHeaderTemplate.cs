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
                Frame _frame = new Frame()
                {
                    BorderColor = (Color)Application.Current.Resources["Border"],
                    CornerRadius = 0,
                    Padding = new Thickness(1),
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                Label _labelCondimentTitle = new Label()
                {
                    Style = (Style)Application.Current.Resources["LabelCondimentTitle"],
                };
                _labelCondimentTitle.SetBinding(Label.TextProperty, "Key");

                _frame.Content = _labelCondimentTitle;

                return _frame;
            }
        }
    }
}
