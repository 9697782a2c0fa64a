/*
 * Fetches the About Us HTML body, stores it in the app settings and wraps it in a styled page for
 * a web view. LoadAboutUs makes sure UpdateUI runs on the main thread, because UpdateUI changes
 * the bound HtmlSource. If the settings service returns null, the body already stored in
 * Models.Settings.AboutUs is shown instead.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Views;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "About Us";
            HtmlSource = new HtmlWebViewSource();
        }


        /// <summary>
        /// Runs UpdateUI directly when already on the main thread and marshals it there otherwise;
        /// both paths are awaited, so callers resume only after the HTML has been set.
        /// </summary>
        public async Task LoadAboutUs()
        {
            if (MainThread.IsMainThread)
            {
                // You're already on the main thread, do your things
                await UpdateUI();
            }
            else
            {
                // We are not on the main thread -> need to switch
                await Device.InvokeOnMainThreadAsync(UpdateUI);
            }
        }

        public async Task UpdateUI()
        {
            var aboutUs = await SettingsService.Instance.GetAboutUs();
            // On a null result the stored NeedUpdate flag and body are left untouched, so the page
            // renders the last saved content.
            if (aboutUs != null)
            {
                Config.NeedUpdateAboutUs = aboutUs.NeedUpdate;
                Models.Settings.AboutUs = aboutUs.Body;
            }

            // Braces are doubled because the CSS sits inside an interpolated string; the img rule
            // keeps images within the page width.
            HtmlContent = $"<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head><style type=\"text/css\">img {{ display: block; max-width: 100%; height: auto; }}  body {{ background-color: #fbf5e7; color: #222d35;}}</style><body>{Models.Settings.AboutUs}</body></html>";
            // Strips target="_blank" in both double- and single-quoted form from what the web view
            // gets, while HtmlContent keeps the unstripped markup.
            HtmlSource.Html = HtmlContent.Replace("target=\"_blank\"", "").Replace("target='_blank'", "");
            // The base URL comes from the platform service, so relative resource paths in the body
            // resolve against it.
            HtmlSource.BaseUrl = DependencyService.Get<IPlatformMethods>().GetBaseUrl();
        }

        public string _htmlContent;
        public string HtmlContent { get => _htmlContent; set => SetProperty(ref _htmlContent, value); }
        public double _htmlHeight;
        public double HtmlHeight { get => _htmlHeight; set => SetProperty(ref _htmlHeight, value); }

        private HtmlWebViewSource _htmlSource;

        public HtmlWebViewSource HtmlSource
        {
            get { return _htmlSource; }
            set { SetProperty(ref _htmlSource, value); }
        }
        public ICommand OpenWebCommand { get; }
    }
}
