/*
 * Shows an about-us web view that sends absolute http and https links to the device's launcher
 * instead of opening them in the view, and passes loading of the about content to the bound view
 * model.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentView
    {
        public AboutPage()
        {
            InitializeComponent();

            aboutUsWebView.Navigating += (s, e) =>
            {
                // Relative URLs and other schemes fail this test, so the web view navigates to
                // them itself.
                if (Uri.TryCreate(e.Url, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    try
                    {
                        _ = Launcher.OpenAsync(new Uri(e.Url));
                    }
                    catch (Exception)
                    {

                    }
                    // Cancelling keeps the web view on its current content, whether or not the
                    // launch call threw.
                    e.Cancel = true;
                }
            };
        }

        public async Task LoadAboutUs()
        {
            // BindingContext must be an AboutViewModel; otherwise the cast yields null and the
            // call throws.
            await (BindingContext as AboutViewModel).LoadAboutUs();
        }
    }
}
