/*
 * Supplies the loyalty benefits page. UpdateLoyaltyBenefit rebuilds, on the main thread, an HTML
 * page around the benefits markup held in Settings. It places that page in the HtmlWebViewSource
 * bound to the view, setting a platform base URL for relative links.
 */
using System;
using System.Threading.Tasks;
using Syncfusion.XForms.TabView;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Common;
using Xamarin.Essentials;
using talreZa.Commerce.Mobile.App.Views;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class LoyaltyBenefitViewModel : BaseViewModel
    {
        #region Private properties
        private string _htmlContent;
        private HtmlWebViewSource _htmlSource;
        #endregion

        public LoyaltyBenefitViewModel()
        {
            Title = "Loyalty Benefit";
            HtmlSource = new HtmlWebViewSource();
        }

        #region Public Method
        public async Task UpdateLoyaltyBenefit()
        {
            await Device.InvokeOnMainThreadAsync(UpdateUI);
        }

        #endregion

        #region Private Method

        private async Task UpdateUI()
        {
            #region Updated Point to spent

            // The inline style scales images to the page width and sets the page colours; the
            // benefits markup from Settings goes into the body as it is.
            HtmlContent = "<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head><style> img { display: block; max-width: 100%; height: auto; } body { background-color: #fbf5e7; color: #222d35 !important;} </style><body>" + Settings.LoyaltyBenefits + "</body></html>";
            // Stripping target="_blank" in both quote styles keeps links from being marked to open
            // in a new window.
            HtmlSource.Html = HtmlContent.Replace("target=\"_blank\"", "").Replace("target='_blank'", "");
            HtmlSource.BaseUrl = DependencyService.Get<IPlatformMethods>().GetBaseUrl();
            #endregion             
        }

        #endregion

        #region Getter/Setter

        /// <summary>
        /// Plain auto-properties without change notification; nothing in this class sets them.
        /// </summary>
        public decimal Points
        {
            get;set;
        }

        public decimal Spent
        {
            get;set;
        }

        public decimal MinimumPoints
        {
            get;set;
        }

        public decimal Redeem
        {
            get;set;
        }

        public string HtmlContent
        {
            get
            {
                return _htmlContent;
            }
            set
            {
                SetProperty(ref _htmlContent, value);
            }
        }

        public HtmlWebViewSource HtmlSource
        {
            get
            {
                return _htmlSource;
            }
            set
            {
                SetProperty(ref _htmlSource, value);
            }
        }

        #endregion
    }
}
