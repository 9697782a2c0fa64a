/*
 * Drives the customer loyalty card screen. The constructor copies feature flags from Settings into
 * bindable properties and picks barcode and layout sizes for the device class. Its commands open
 * the terms popup, switch the Home tab to loyalty benefits or history, or open the shop URL.
 * UpdateCustomerInfo, run on the main thread through LoadCustomerInfo, asks LoyaltyService for the
 * points balance and falls back to the user kept by StorageService. It then either fills the name,
 * barcode and points or sends the app back to the logged-out home tab. IsFinishedLoading and
 * IsError tell the view which state to show.
 */
using Newtonsoft.Json;
using System;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Views;
using Syncfusion.Data.Extensions;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class CustomerViewModel : BaseViewModel
    {
        private const int _smallWidthResolution = 829;
        private const int _smallHeightResolution = 1793;
        private const int _mediumWidthResolution = 1440;
        private const int _mediumHeightResolution = 2688;

        #region Private properties

        private int _currentPoints = 0;
        private string _customerFullName = string.Empty;
        private string _termAndCondHtmlContent = string.Empty;
        private string _barcodeText = string.Empty;
        private bool _displayPopup;
        /// <summary>
        /// Bar module width for the barcode; 6 is kept when none of the constructor's device checks
        /// match.
        /// </summary>
        private float _xDimension = 6f;
        /// <summary>
        /// Shown while UpdateCustomerInfo runs; it becomes empty on failure and "Your Loyalty
        /// Points:" on success.
        /// </summary>
        private string _loyaltyPointTitle = "Updating points balance, please wait";
        /// <summary>
        /// Default text for the error state; nothing in this class changes it, only IsError toggles
        /// whether it applies.
        /// </summary>
        private string _errorMessage = "Unable to connect to server.\r\nPlease check internet and try again.";
        private bool _showAddUser = false;
        private bool _showChangeUser = false;
        private bool _showHistoryMultiUser = false;
        private bool _showHistory = false;
        /// <summary>
        /// Reset to 300 at each refresh, then set to 200 on phones or 400 on tablets once data
        /// loads; other idioms keep 300.
        /// </summary>
        private int _loyaltyPointTitleWidth = 300;
        private bool _isFinishedLoading = false;
        private bool _isError = false;
        private bool _showShopOnlineButton = false;
        private string _shopOnlineButtonText = string.Empty;
        /// <summary>
        /// These four heights and the bar width are the layout used when none of the constructor's
        /// device checks match.
        /// </summary>
        private int _loyaltyCaptionHeight = 80;
        private int _barcodeHeight = 120;
        private int _loyaltyNameHeight = 80;
        private int _termsCondHeight = 60;
        private int _extraButtonHeight = 100;
        private bool _enableLoyalty;
        private HtmlWebViewSource _htmlSource;

        #endregion

        public CustomerViewModel()
        {
            // The barcode encodes the stored user id, so it is shown before any server call
            // returns.
            BarcodeText = Settings.UserId;
            EnableLoyalty = Settings.EnableLoyalty;
            // With multiple users allowed, exactly one of Add and Change is shown: Add while
            // logged out, Change while logged in. Exactly one of the two history flags is true in
            // every mode.
            ShowAddUser = Settings.AllowMultipleUser && !Settings.IsLoggedIn;
            ShowChangeUser = Settings.AllowMultipleUser && Settings.IsLoggedIn;
            ShowHistoryMultiUser = Settings.AllowMultipleUser;
            ShowHistory = !Settings.AllowMultipleUser;
            ShowShopOnlineButton = Settings.EnableShopOnlineButton;
            ShopOnlineButtonText = Settings.ShopOnlineButtonText;
            // Created once here; LoadTermsAndCond only sets its Html and BaseUrl rather than
            // replacing the object.
            HtmlSource = new HtmlWebViewSource();
            InitializeCommands();

            // Checks run in order and the first match wins, so a phone that Utility counts as
            // small gets the small layout, not the phone one. Example: a small device ends with
            // bar width 4, caption height 20 and terms height 30.
            if (Utility.IsASmallDevice())
            {
                XDimension = 4f;
                LoyaltyCaptionHeight = 20;
                BarcodeHeight = 120;
                LoyaltyNameHeight = 80;
                TermsCondHeight = 30;
                ExtraButtonHeight = 50;
            }
            else if (Utility.IsAMediumDevice())
            {
                XDimension = 6f;
                LoyaltyCaptionHeight = 60;
                BarcodeHeight = 150;
                LoyaltyNameHeight = 120;
                TermsCondHeight = 70;
                ExtraButtonHeight = 120;
            }
            else if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                XDimension = 6f;
                LoyaltyCaptionHeight = 80;
                BarcodeHeight = 150;
                LoyaltyNameHeight = 120;
                TermsCondHeight = 100;
                ExtraButtonHeight = 150;
            }
            else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                XDimension = 10f;
                LoyaltyCaptionHeight = 80;
                BarcodeHeight = 200;
                LoyaltyNameHeight = 200;
                TermsCondHeight = 80;
                ExtraButtonHeight = 200;
            }
        }

        #region Getter/Setter

        public bool DisplayPopup
        {
            get
            {
                return _displayPopup;
            }
            set
            {
                SetProperty(ref _displayPopup, value);
            }
        }

        public int CurrentPoints
        {
            get
            {
                return _currentPoints;
            }
            set
            {
                SetProperty(ref _currentPoints, value);
            }
        }

        public string CustomerFullName
        {
            get
            {
                return _customerFullName;
            }
            set
            {
                SetProperty(ref _customerFullName, value);
            }
        }

        public string BarcodeText
        {
            get
            {
                return _barcodeText;
            }
            set
            {
                SetProperty(ref _barcodeText, value);
            }
        }

        public string TermAndCondHtmlContent
        {
            get
            {
                return _termAndCondHtmlContent;
            }
            set
            {
                SetProperty(ref _termAndCondHtmlContent, value);
            }
        }

        public bool ShowAddUser
        {
            get
            {
                return _showAddUser;
            }
            set
            {
                SetProperty(ref _showAddUser, value);
            }
        }

        public bool ShowChangeUser
        {
            get
            {
                return _showChangeUser;
            }
            set
            {
                SetProperty(ref _showChangeUser, value);
            }
        }

        public bool ShowHistoryMultiUser
        {
            get
            {
                return _showHistoryMultiUser;
            }
            set
            {
                SetProperty(ref _showHistoryMultiUser, value);
            }
        }

        public bool ShowHistory
        {
            get
            {
                return _showHistory;
            }
            set
            {
                SetProperty(ref _showHistory, value);
            }
        }

        public float XDimension
        {
            get
            {
                return _xDimension;
            }
            set
            {
                SetProperty(ref _xDimension, value);
            }
        }

        public bool IsFinishedLoading
        {
            get
            {
                return _isFinishedLoading;
            }
            set
            {
                SetProperty(ref _isFinishedLoading, value);
            }
        }

        public string LoyaltyPointTitle
        {
            get
            {
                return _loyaltyPointTitle;
            }
            set
            {
                SetProperty(ref _loyaltyPointTitle, value);
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                SetProperty(ref _errorMessage, value);
            }
        }

        public bool IsError
        {
            get
            {
                return _isError;
            }
            set
            {
                SetProperty(ref _isError, value);
            }
        }

        public int LoyaltyPointTitleWidth
        {
            get
            {
                return _loyaltyPointTitleWidth;
            }
            set
            {
                SetProperty(ref _loyaltyPointTitleWidth, value);
            }
        }

        public bool ShowShopOnlineButton
        {
            get
            {
                return _showShopOnlineButton;
            }
            set
            {
                SetProperty(ref _showShopOnlineButton, value);
            }
        }

        public string ShopOnlineButtonText
        {
            get
            {
                return _shopOnlineButtonText;
            }
            set
            {
                SetProperty(ref _shopOnlineButtonText, value);
            }
        }

        public int BarcodeHeight
        {
            get
            {
                return _barcodeHeight;
            }
            set
            {
                SetProperty(ref _barcodeHeight, value);
            }
        }

        public int LoyaltyCaptionHeight
        {
            get
            {
                return _loyaltyCaptionHeight;
            }
            set
            {
                SetProperty(ref _loyaltyCaptionHeight, value);
            }
        }

        public int LoyaltyNameHeight
        {
            get
            {
                return _loyaltyNameHeight;
            }
            set
            {
                SetProperty(ref _loyaltyNameHeight, value);
            }
        }

        public int TermsCondHeight
        {
            get
            {
                return _termsCondHeight;
            }
            set
            {
                SetProperty(ref _termsCondHeight, value);
            }
        }

        public int ExtraButtonHeight
        {
            get
            {
                return _extraButtonHeight;
            }
            set
            {
                SetProperty(ref _extraButtonHeight, value);
            }
        }

        public bool EnableLoyalty
        {
            get
            {
                return _enableLoyalty;
            }
            set
            {
                SetProperty(ref _enableLoyalty, value);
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

        #region Commands

        public ICommand TermCondCommand { get; set; }
        public ICommand LoyaltyBenefits { get; set; }
        public ICommand ViewHistory { get; set; }
        public ICommand AddUser { get; set; }
        public ICommand ChangeUser { get; set; }
        public ICommand CloseTermsAndCond { get; set; }
        public ICommand ShopOnline { get; set; }

        #endregion

        #region Command methods

        private void InitializeCommands()
        {
            // Content is loaded before DisplayPopup is set, so the popup opens with the current
            // terms already in HtmlSource.
            TermCondCommand = new Command(async () =>
            {
                await UpdateTermsAndCond();
                DisplayPopup = true;
            });

            CloseTermsAndCond = new Command(() =>
            {
                DisplayPopup = false;
            });

            // The benefit view is built and cached in App.TabContents under "LoyaltyBenefit" on
            // first use; later taps refresh the cached view instead. Both paths then show it in
            // the Home tab.
            LoyaltyBenefits = new Command(async () =>
            {
                if (!App.TabContents.Any(x => x.Key == "LoyaltyBenefit"))
                {
                    var view = new LoyaltyBenefitView();
                    await view.UpdateLoyaltyBenefit();
                    App.TabContents.Add("LoyaltyBenefit", view);
                }
                else
                {
                    await ((LoyaltyBenefitView)App.TabContents["LoyaltyBenefit"]).UpdateLoyaltyBenefit();
                }

                // Requires MainPage to be a NavigationPage whose current page is a MainTabbedPage;
                // otherwise the cast or the call fails.
                await (((NavigationPage)Application.Current.MainPage).CurrentPage as MainTabbedPage).ChangeTabAsync("Home", App.TabContents["LoyaltyBenefit"]);
            });

            ViewHistory = new Command(async () =>
            {
                // A fresh history view is made on every tap, unlike the cached benefit view.
                var historyView = new TransactionHistoryView();
                await (((NavigationPage)Application.Current.MainPage).CurrentPage as MainTabbedPage).ChangeTabAsync("Home", historyView);
            });

            AddUser = new Command(() =>
            {
            });

            ChangeUser = new Command(() =>
            {
            });

            ShopOnline = new Command(async () =>
            {
                // An empty or missing URL makes the command do nothing. A set URL must parse as
                // absolute with an http or https scheme, otherwise the user gets an alert; a
                // relative path or another scheme takes the alert branch.
                if (!string.IsNullOrEmpty(Settings.ShopOnlineUrl))
                {
                    if (Uri.TryCreate(Settings.ShopOnlineUrl, UriKind.Absolute, out Uri shopUri)
                        && (shopUri.Scheme == Uri.UriSchemeHttp || shopUri.Scheme == Uri.UriSchemeHttps))
                    {
                        await Launcher.OpenAsync(new Uri(Settings.ShopOnlineUrl));
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Invalid Shop URL", "Unable to open Shop, the URL was invalid.", "OK");
                    }
                }
            });
        }

        #endregion

        #region Public Method

        public async Task LoadCustomerInfo()
        {
            // Marshals the refresh to the UI thread because it sets bound properties, navigates
            // and shows alerts.
            await Device.InvokeOnMainThreadAsync(UpdateCustomerInfo);
        }

        public async Task UpdateCustomerInfo()
        {
            // Reset first so each refresh starts from the loading state.
            IsFinishedLoading = false;
            IsError = false;
            LoyaltyPointTitleWidth = 300;

            LoyaltyPoint loyalty = null;

            // If IsBusy is already set, the server call is skipped and loyalty stays null, so the
            // stored user's points are used below.
            if (!IsBusy)
            {
                try
                {
                    loyalty = await LoyaltyService.Instance.GetLoyaltyPointAsync(Settings.UserId, "");
                    IsBusy = false;
                }
                catch (Exception)
                {
                    // A failed server call ends the refresh with IsError set and IsFinishedLoading
                    // still false; the stored user is not consulted.
                    IsBusy = false;
                    LoyaltyPointTitle = "";
                    IsError = true;
                    return;
                }
            }

            if (loyalty != null)
            {
                if (!loyalty.HasLoggedOut)
                {
                    decimal points;
                    // A value that does not parse leaves points at 0. Convert.ToInt32 rounds to
                    // the nearest whole number with ties to even: "12.5" shows 12 and "13.5" shows
                    // 14.
                    decimal.TryParse(loyalty.LoyaltyPoints, out points);
                    CurrentPoints = Convert.ToInt32(points);
                }
                else
                {
                    // The tabbed page is captured before the forced logout, and every later call
                    // acts on that page. The steps clear the session, refresh authentication
                    // state, switch to the logged-out home tab and then tell the user.
                    var mainPage = ((NavigationPage)Application.Current.MainPage).CurrentPage as MainTabbedPage;

                    await SettingsService.Instance.HandleForceLogout();
                    await mainPage.UpdateAuthentication();
                    await mainPage.ActivateHomeNotLogin();
                    await mainPage.ChangeTabAsync("Home", App.TabContents["HomeNotLogin"]);
                    await Application.Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");
                }
            }

            // Skipped after a forced logout; otherwise runs both when the server answered and when
            // there is no server result.
            if (loyalty == null || !loyalty.HasLoggedOut)
            {
                // ToTitleCase capitalises the first letter of each word and lowercases the rest,
                // but leaves words written wholly in capitals unchanged: "mIXed" becomes "Mixed",
                // "ABC" stays "ABC".
                TextInfo textInfo = new CultureInfo("en-AU", false).TextInfo;
                var user = await StorageService.Instance.GetUniqueUserAsync(Settings.UserId);

                if (user != null)
                {
                    CustomerFullName = textInfo.ToTitleCase(user.FirstName) + " " + textInfo.ToTitleCase(user.LastName);
                    BarcodeText = Settings.UserId;

                    // Only without a server result does the stored point total replace the one
                    // parsed above.
                    if (loyalty == null)
                    {
                        CurrentPoints = Convert.ToInt32(user.CurrentPoints);
                    }

                    try
                    {
                        // A storage failure here is shown as an error and returns before the
                        // success title and loaded state are set.
                        await StorageService.Instance.SaveUniqueUserAsync(user);
                    }
                    catch (Exception)
                    {
                        LoyaltyPointTitle = "";
                        IsError = true;
                        return;
                    }

                    LoyaltyPointTitle = "Your Loyalty Points:";

                    if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                    {
                        LoyaltyPointTitleWidth = 200;
                    }
                    else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                    {
                        LoyaltyPointTitleWidth = 400;
                    }

                    // Set last, so the view switches to the loaded state only after name, points
                    // and title are in place.
                    IsFinishedLoading = true;
                }
                else
                {
                    var mainPage = ((NavigationPage)Application.Current.MainPage).CurrentPage as MainTabbedPage;

                    // With no stored record for the saved id, the id is cleared before
                    // UpdateAuthentication runs and the logged-out home tab is shown.
                    Settings.UserId = string.Empty;
                    await mainPage.UpdateAuthentication();
                    await mainPage.ChangeTabAsync("Home", App.TabContents["HomeNotLogin"]);
                }
            }
        }

        public async Task UpdateTermsAndCond()
        {
            await Device.InvokeOnMainThreadAsync(LoadTermsAndCond);
        }

        #endregion

        #region Private Method

        private async Task LoadTermsAndCond()
        {
            // Wraps the terms markup from Settings in a page with an initial-scale viewport and
            // 5px padding.
            TermAndCondHtmlContent = "<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head><body><div style=\"padding:5px !important;\">" + Settings.TermsAndCondition + "</div></body></html>";
            // Removes target="_blank" in both quote styles, so links are not marked to open in a
            // new window.
            HtmlSource.Html = TermAndCondHtmlContent.Replace("target=\"_blank\"", "").Replace("target='_blank'", "");
            // The platform base URL lets relative links and resources in the HTML resolve.
            HtmlSource.BaseUrl = DependencyService.Get<IPlatformMethods>().GetBaseUrl();
        }

        #endregion
    }
}
