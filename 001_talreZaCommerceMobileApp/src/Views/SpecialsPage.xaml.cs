/*
 * Shows specials in a web view that sends absolute http and https links to the device browser, and
 * hands loading to the SpecialsViewModel set as BindingContext.
 */
using System;
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpecialsPage : ContentView
    {
        public SpecialsPage()
        {
            InitializeComponent();
            specialsWebView.Navigating += (s, e) => {
                // Other schemes and relative URLs are left to load inside the web view.
                if (Uri.TryCreate(e.Url, UriKind.Absolute, out var uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    try { _ = Launcher.OpenAsync(new Uri(e.Url)); } catch { }
                    // Cancelling keeps the web view on the specials page.
                    e.Cancel = true;
                }
            };
        }
        public async System.Threading.Tasks.Task<bool> LoadSpecials()
        {
            // The cast throws if BindingContext is not a SpecialsViewModel.
            return await ((SpecialsViewModel)BindingContext).LoadSpecials();
        }
    }
}
