/*
 * Code-behind for a XAML-compiled content view; the constructor only builds its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentView
    {
        public LoginPage()
        {
            // Without this call, the view has none of its XAML-declared controls.
            InitializeComponent();
        }
    }
}
