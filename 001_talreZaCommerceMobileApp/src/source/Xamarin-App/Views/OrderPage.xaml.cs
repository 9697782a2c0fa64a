namespace talreZa.Commerce.Mobile.App.Views
{
    using Syncfusion.SfBarcode.XForms;
    using Syncfusion.XForms.Buttons;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class OrderPage : ContentPage
    {
    }
}
