/*
 * Builds one receipt cell for the transaction history: a bordered grid holds a centered icon
 * button, and tapping it runs the ShowReceipt command of the element named transactionHistory,
 * passing the row's Content value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class TransactionHistoryView : ContentView
    {
        private StackLayout CreateReceiptButtonCell()
        {
            // The icon is resolved in code by calling the markup extension's ProvideValue
            // directly, with no service provider.
            var receiptButton = new Syncfusion.XForms.Buttons.SfButton() { ShowIcon = true, ImageSource = (ImageSource)new Common.ImageResourceExtension() { Source = "talreZa.Commerce.Mobile.App.Icons.receipt_icon.png" }.ProvideValue(null), BackgroundColor = (Color)Application.Current.Resources["BackgroundPrimary"], VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            // The command comes from the named element's binding context, not the row item;
            // FindByName runs once, when the cell is built.
            receiptButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, new Binding() { Path = "BindingContext.ShowReceipt", Source = FindByName("transactionHistory") });
            // With no Source, this path resolves against the row item the button inherits as its
            // BindingContext.
            receiptButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandParameterProperty, new Binding() { Path = "Content" });
            // The 1-unit padding shows the Border colour as a frame, and the content sits at
            // column 0, row 1, between two 5-unit spacer rows.
            return new StackLayout() { BackgroundColor = (Color)Application.Current.Resources["Border"], Padding = new Thickness(1, 1, 1, 1), Children = { new Grid() { BackgroundColor = (Color)Application.Current.Resources["BackgroundPrimary"], HeightRequest = 70, VerticalOptions = LayoutOptions.StartAndExpand, RowDefinitions = { new RowDefinition() { Height = new GridLength(5) }, new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) }, new RowDefinition() { Height = new GridLength(5) }, }, ColumnDefinitions = { new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) } }, Children = { { new StackLayout() { AutomationId = "ShowReceipt", VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Padding = new Thickness(3, 0, 0, 0), Children = { receiptButton, new Label() { Text = " ", Style = (Style)Application.Current.Resources["TransactionGridLabel"] }, } }, 0, 1 } }, } } };
        }
    }
}
