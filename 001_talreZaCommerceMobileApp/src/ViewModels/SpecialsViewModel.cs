/*
 * Fetches the current special from the product service, caches its body and modification stamp in
 * Settings, and renders the cached body into an HTML web view source. LoadSpecials makes sure
 * UpdateUI runs on the main thread. UpdateUI also flags whether the special is new, which drives
 * the badge on the main tabbed page.
 */
using System;
using System.Threading.Tasks;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    /// <summary>
    /// SpecialsViewModel handling abstraction of Specials information for UI
    /// </summary>
    public class SpecialsViewModel : BaseViewModel
    {
        private string _htmlContent;
        private HtmlWebViewSource _htmlSource;

        /// <summary>
        /// SpecialsViewModel constructor
        /// </summary>
        public SpecialsViewModel()
        {
            Title = $"Specials";
            HtmlContent = "";
            HtmlSource = new HtmlWebViewSource();
        }

        /// <summary>
        /// HtmlContent property
        /// </summary>
        public string HtmlContent
        {
            get => _htmlContent;
            set => SetProperty(ref _htmlContent, value);
        }
        public HtmlWebViewSource HtmlSource
        {
            get => _htmlSource;
            set => SetProperty(ref _htmlSource, value);
        }

        /// <summary>
        /// LoadSpecials method
        /// </summary>
        /// <returns>The task returning whether an update is needed</returns>
        public async Task<bool> LoadSpecials()
        {
            // When already on the main thread, UpdateUI is awaited directly; otherwise it is
            // marshalled there, because it touches bound properties and the tabbed page.
            if (MainThread.IsMainThread)
            { 
                await UpdateUI();
            }
            else
            {
                await Device.InvokeOnMainThreadAsync(UpdateUI);
            }
            
            // The returned flag is read from Settings and is not set by this class.
            return Settings.NeedUpdate;
        }

        private async Task UpdateUI()
        {
            IsLoading = true;
            DateTime currentDateTime = DateTime.UtcNow;
            var special = await ProductService.Instance.GetSpecial(currentDateTime);
            if (special != null)
            {
                // Unparseable stamps become 0. For example, stored "100" against server "150"
                // marks the special new and replaces the cache, while stored "150" against "150"
                // keeps it.
                long serverModifiedDate = 0;
                long.TryParse(special.ServerModifiedDate, out serverModifiedDate);
                long lastModifiedDate = 0;
                long.TryParse(Settings.LastModifiedSpecial, out lastModifiedDate);

                Config.NewSpecial = Settings.FirstInstallation || lastModifiedDate < serverModifiedDate;

                // The cache is also filled when it is empty, even if the stamps compare equal.
                if (string.IsNullOrEmpty(Settings.Special) || lastModifiedDate < serverModifiedDate)
                {
                    Settings.LastModifiedSpecial = special.ServerModifiedDate;
                    Settings.Special = special.Body;
                }
                Settings.SpecialBadgeVisible = Config.NewSpecial;
            }
            // The badge refresh only runs when the navigation page's current page is the main
            // tabbed page.
            if ((App.Current.MainPage as NavigationPage).CurrentPage is MainTabbedPage)
            {
                await ((App.Current.MainPage as NavigationPage).CurrentPage as MainTabbedPage).UpdateBadge();
            }
            // If the request returned null, the previously cached Settings.Special is still
            // rendered, with images scaled to the page width.
            HtmlContent = $"<html>" +
                $"<head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head>" +
                $"<style> img " +
                "{ display: block; max-width: 100%; height: auto; }  " +
                "body { background-color: #fbf5e7; color: #222d35; } " +
                "</style>" +
                $"<body>{Settings.Special}</body></html>";

            HtmlSource.Html = HtmlContent
               .Replace("target=\"_blank\"", "")
               .Replace("target='_blank'", "");

            HtmlSource.BaseUrl = DependencyService.Get<Services.IPlatformMethods>().GetBaseUrl();
            IsLoading = false;
        }
    }
}
