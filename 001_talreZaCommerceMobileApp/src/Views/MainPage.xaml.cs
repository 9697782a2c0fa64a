using talreZa.Commerce.Mobile.App.ViewModels;
using Syncfusion.SfBusyIndicator.XForms;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [DesignTimeVisible(false)]
    public partial class MainPage 
    {
        public MainPage()
        {  
            InitializeComponent();                  
            // Hides the title bar this page would otherwise show when it is hosted inside a
            // NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);           
        }
    }
}
