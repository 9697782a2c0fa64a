using Newtonsoft.Json;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfDataGrid.XForms;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class TransactionHistoryView : ContentView
    {
        /// <summary>
        /// The HTML binding sits on the HtmlWebViewSource, not the WebView, and reads "ReceiptHtml"
        /// from the popup's binding context.
        /// </summary>
        private DataTemplate CreateReceiptTemplate()
        {
            return new DataTemplate(() =>
            {
                var receiptSource = new HtmlWebViewSource();
                receiptSource.SetBinding(HtmlWebViewSource.HtmlProperty, "ReceiptHtml");

                return new WebView
                {
                    Source = receiptSource
                };
            });
        }

        private DataTemplate CreateBusyIndicatorTemplate()
        {
            return new DataTemplate(() =>
            {
                var busyIndicator = new SfBusyIndicator
                {
                    StyleId = "busyindicator",
                    AnimationType = AnimationTypes.Box,
                    ViewBoxWidth = 100,
                    ViewBoxHeight = 100,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent,
                    TextColor = (Color)FindResource("BackgroundSelected")
                };
                // Visibility also follows "IsLoading", alongside the popup's IsOpen binding.
                busyIndicator.SetBinding(IsVisibleProperty, "IsLoading");

                var layout = new StackLayout
                {
                    Padding = new Thickness(5),
                    WidthRequest = 50,
                    HeightRequest = 50,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // The column setting takes effect only when the layout's parent is a Grid.
                Grid.SetColumn(layout, 1);
                layout.Children.Add(busyIndicator);

                return layout;
            });
        }
    }
}
