/*
 * Shows customer information bound to a CustomerViewModel, either created here or passed in by the
 * caller. LoadCustomerInfo first sets the loyalty points title to a waiting message and picks an
 * XDimension for the device, then hands off to the view model's own LoadCustomerInfo to fetch the
 * data.
 */
using talreZa.Commerce.Mobile.App.Common;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using talreZa.Commerce.Mobile.App.ViewModels;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerView : ContentView
    {
        const int _smallWidthResolution = 829;
        const int _smallHeightResolution = 1793;
        const int _mediumWidthResolution = 1440;
        const int _mediumHeightResolution = 2688;
        private CustomerView loyalty;
        private Syncfusion.SfBarcode.XForms.SfBarcode barcode;
        private Syncfusion.SfBarcode.XForms.QRBarcodeSettings barcodeSetting;
        private Syncfusion.XForms.PopupLayout.SfPopupLayout popup;
        private Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator busyindicator;
        public CustomerView()
        {
            InitializeComponent();
            BindingContext = new CustomerViewModel();
        }

        /// <summary>
        /// Lets a caller share an existing view model, so any state already on it is kept rather
        /// than replaced.
        /// </summary>
        public CustomerView(CustomerViewModel model)
        {
            InitializeComponent();            
            BindingContext = model;
        }

        public async Task LoadCustomerInfo()
        {
            ((CustomerViewModel)BindingContext).LoyaltyPointTitle = "Updating points balance, please wait";            
            // Size checks run before idiom checks, so a small or medium device gets 4 even if it
            // is a phone. A device that matches none of the branches keeps its current XDimension.
            if (Utility.IsASmallDevice())
            {       
                ((CustomerViewModel)BindingContext).XDimension = 4;

            }
            else if (Utility.IsAMediumDevice())
            {                
                ((CustomerViewModel)BindingContext).XDimension = 4;

            }
            else if (Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Phone)
            {
                ((CustomerViewModel)BindingContext).XDimension = 6;                
            }
            else if (Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Tablet)
            {
                ((CustomerViewModel)BindingContext).XDimension = 14;
            }
            await ((CustomerViewModel)BindingContext).LoadCustomerInfo();
        }
    }
}
