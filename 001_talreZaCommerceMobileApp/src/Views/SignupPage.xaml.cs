/*
 * Code-behind for a XAML-compiled ContentView whose constructor only loads its markup.
 */
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignupPage : ContentView
    {
        public SignupPage()
        {
            // Builds the elements declared in the XAML; they don't exist before this call.
            InitializeComponent();
        }
    }
}
