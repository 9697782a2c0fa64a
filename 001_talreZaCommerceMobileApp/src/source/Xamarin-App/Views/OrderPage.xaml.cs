namespace talreZa.Commerce.Mobile.App.Views
{
    using talreZa.Commerce.Mobile.App.Hardware.XPoint;
    using Syncfusion.SfBarcode.XForms;
    using Syncfusion.XForms.Buttons;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderPage : ContentPage
    {
        public OrderPage()
        {
            this.InitializeComponent();
        }
    }
}
