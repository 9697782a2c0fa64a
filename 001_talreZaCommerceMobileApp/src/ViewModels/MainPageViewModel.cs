/*
 * Backs the main tabbed page. It holds the flags that highlight the active tab, badge and icon
 * state, update-prompt text, and the commands bound to the tab bar. TabCommand receives a tab
 * index and maps it to a tab. The mapping depends on Settings.EnableXpressOrdering: with it, 1
 * opens the order page, 2 Specials and 3 About Us; without it, 1 is Specials and 2 is About Us.
 * Tab views are kept in App.TabContents under fixed string keys, cast to their concrete types,
 * loaded, then handed to MainTabbedPage.ChangeTabAsync. Every tab switch needs
 * Application.Current.MainPage to be a NavigationPage whose current page is a MainTabbedPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Views;
using Application = Xamarin.Forms.Application;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class MainPageViewModel : BaseViewModel
    {
        private bool _userAuthenticated;
        private bool _useXpressView;
        private bool _useLoyaltyView;
        private string _specialBadgeText;
        private bool _specialBadgeVisible;
        private bool _specialIconVisible;
        private string _ordersBadgeText;
        private bool _ordersBadgeVisible;
        private bool _ordersIconVisible;
        private bool _displayUpdateMessage;
        private string _headerUpdateText;
        private string _contentUpdateText;
        private bool _homeActive;
        private bool _specialsActive;
        private bool _aboutUsActive;
        private bool _catalogActive;
        private bool _catalogVisible;
        private int _numberOfIncompleteOrders;
        
        private List<Order> _orders;
        private Color _orderBadgeColor;
        private ShoppingCart _cart;
        private bool _enableTab;

        public MainPageViewModel()
        {
            // Both icons start visible. Badge text and visibility stay unset until something
            // outside the constructor assigns them.
            SpecialIconVisible = true;
            OrdersIconVisible = true;
            // Order matters here: the UseXpressView setter also sets UseLoyaltyView to the
            // opposite value, so the next line must run after it. Example: with both settings
            // false, this line makes UseLoyaltyView true, and the next line puts it back to false.
            UseXpressView = Settings.EnableXpressOrdering;
            UseLoyaltyView = Settings.EnableLoyalty && !Settings.EnableXpressOrdering;
            HomeActive = true;
            SpecialsActive = false;
            AboutUsActive = false;
            CatalogActive = false;

            // Highlights the About Us tab flag and builds a new SettingsView on every run. That
            // view replaces any stored "Setting" entry and is shown under the "About Us" tab title
            // rather than a tab of its own.
            SettingsCommand = new Command(async () =>
                {
                    HomeActive = false;
                    SpecialsActive = false;
                    AboutUsActive = true;
                    CatalogActive = false;                   

                    var settingsView = new SettingsView();
                    if (App.TabContents.Any(x => x.Key == "Setting"))
                    {
                        App.TabContents["Setting"] = settingsView;
                    }
                    else
                    {
                        App.TabContents.Add("Setting", settingsView);
                    }
                    // This cast chain throws InvalidCastException if the main page is not a
                    // NavigationPage or its current page is not a MainTabbedPage.
                    await ((MainTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).ChangeTabAsync("About Us", App.TabContents["Setting"]);
                }
            ); 

            // Tab
            TabCommand = new Command<object>(async (object param) =>
            {
                // Each matched branch below clears IsLoading itself. In the order-page branch, the
                // clear happens later, on the main thread.
                IsLoading = true;

                // Losing the network only adds a message to the page. Execution carries on, and
                // the tab load is still attempted.
                if (Connectivity.NetworkAccess == NetworkAccess.None)
                {
                    var mainPage = ((NavigationPage)Application.Current.MainPage).CurrentPage as MainTabbedPage;
                    mainPage?.AddMessage("No Connectivity", "There is a problem connecting to the server. Please check your internet connection and try again later. Some features will be unavailable while offline");
                }

                // The parameter is compared through ToString, so an int 0 and the string "0" both
                // select Home. A null parameter throws here.
                if (param.ToString() == "0")
                {
                    HomeActive = true;
                    SpecialsActive = false;
                    AboutUsActive = false;
                    CatalogActive = false;

                    // A logged-in user gets the "Customer" view with refreshed customer info.
                    // Otherwise the "HomeNotLogin" view is shown under the same "Home" title.
                    if (Settings.IsLoggedIn)
                    {
                        await ((CustomerView)App.TabContents["Customer"]).LoadCustomerInfo();
                    }

                    await ((MainTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).ChangeTabAsync("Home", Settings.IsLoggedIn ? App.TabContents["Customer"] : App.TabContents["HomeNotLogin"]);
                    
                    IsLoading = false;
                }

                // Xpress ordering adds a catalog tab at index 1, which shifts Specials to 2 and
                // About Us to 3.
                if (Settings.EnableXpressOrdering)
                {
                    if (param.ToString() == "1")
                    {
                        // Only CatalogActive is set in this branch. The other active flags keep
                        // whatever values they already had.
                        CatalogActive = true;
                        Config.Categories = null;

                        if (!Settings.StoreClosed)
                        {
                            // LoadOrderPage is queued on the main thread and not awaited, so the
                            // command returns before navigation finishes. IsLoading is cleared
                            // only after the queued load completes.
                            Device.BeginInvokeOnMainThread(async () => { await LoadOrderPage(); IsLoading = false; });
                        }
                        else
                        {
                            // When the store is closed, no page is pushed. IsLoading is cleared at
                            // once and a message is shown instead.
                            IsLoading = false;
                            MainTabbedPage mainPage = ((NavigationPage)Application.Current.MainPage).CurrentPage as MainTabbedPage;
                            mainPage?.AddMessage("Store is Closed", "App ordering is currently closed." + Environment.NewLine + "Please try again later or contact the store for more information.");
                        }
                    }
                    else if (param.ToString() == "2")
                    {
                        HomeActive = false;
                        SpecialsActive = true;
                        AboutUsActive = false;
                        CatalogActive = false;

                        // Opening Specials in this mode clears both the stored badge flag and
                        // Config.NewSpecial. The non-Xpress Specials branch below does not touch
                        // them.
                        Settings.SpecialBadgeVisible = false;
                        Config.NewSpecial = false;
                      
                        await ((SpecialsPage)App.TabContents["Specials"]).LoadSpecials();
                        await ((MainTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).ChangeTabAsync("Specials", App.TabContents["Specials"]);

                        IsLoading = false;
                    }
                    else if (param.ToString() == "3")
                    {
                        HomeActive = false;
                        SpecialsActive = false;
                        AboutUsActive = true;
                        CatalogActive = false;

                        await ((AboutPage)App.TabContents["AboutUs"]).LoadAboutUs();
                        await ((MainTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).ChangeTabAsync("About Us", App.TabContents["AboutUs"]);

                        IsLoading = false;
                    }
                }
                else
                {
                    // Without Xpress ordering there is no catalog tab, so indices 1 and 2 map to
                    // Specials and About Us.
                    if (param.ToString() == "1")
                    {
                        HomeActive = false;
                        SpecialsActive = true;
                        AboutUsActive = false;
                        CatalogActive = false;

                        await ((SpecialsPage)App.TabContents["Specials"]).LoadSpecials();
                        await ((MainTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).ChangeTabAsync("Specials", App.TabContents["Specials"]);

                        IsLoading = false;
                    }
                    else if (param.ToString() == "2")
                    {
                        HomeActive = false;
                        SpecialsActive = false;
                        AboutUsActive = true;
                        CatalogActive = false;

                        await ((AboutPage)App.TabContents["AboutUs"]).LoadAboutUs();
                        await ((MainTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).ChangeTabAsync("About Us", App.TabContents["AboutUs"]);

                        IsLoading = false;
                    }
                }
            });


            // Delegates to the platform-specific IPlatformMethods implementation resolved through
            // DependencyService.
            AcceptUpgrade = new Command(() =>
            {
                DependencyService.Get<Services.IPlatformMethods>().UpdateApp();
            });

            RejectUpgrade = new Command(() =>
            {
                // When an upgrade is forced, declining closes the app. Otherwise declining only
                // hides the update prompt, and it can be shown again later by setting
                // DisplayUpdateMessage.
                if (Settings.ForceUpgradeApp)
                {
                    DependencyService.Get<IPlatformMethods>().CloseApp();
                }
                else
                {
                    DisplayUpdateMessage = false;
                }
            });
        }

        /// <summary>
        /// Reuses the OrderPage cached in App.PageContents, or creates and caches one on first use.
        /// It sets the customer id, waits 1200 ms, then pushes the page without animation onto the
        /// navigation stack.
        /// </summary>
        private async Task LoadOrderPage()
        {
            try
            {
                var orderPage = App.PageContents.ContainsKey("OrderPage") ? App.PageContents["OrderPage"] : new OrderPage();
                if (!App.PageContents.ContainsKey("OrderPage"))
                {
                    App.PageContents.Add("OrderPage", orderPage);
                }

                if (orderPage != null)
                {
                    // The page's BindingContext must be an OrderViewModel. Any other type throws
                    // InvalidCastException, which the outer catch logs.
                    var orderContext = (OrderViewModel)orderPage.BindingContext;

                    int customerId = 0;
                    // TryParse leaves customerId at 0 when Settings.UserId is null or not a
                    // number. For example, "abc" gives 0 and "42" gives 42.
                    int.TryParse(Settings.UserId, out customerId);
                    orderContext.CustomerId = customerId;

                    await Task.Delay(1200);
                    try
                    {
                        // Pushes onto the root navigation page, which sits above the tabbed page.
                        await Application.Current.MainPage.Navigation.PushAsync(orderPage, false);
                    }
                    finally
                    {
                        // Runs whether or not the push succeeded, so the order view model is
                        // always marked as loading once a push is attempted.
                        orderContext.IsLoading = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at medium severity and swallowed, so the caller's follow-up
                // that clears IsLoading still runs.
                await LogService.Error("", $"{ex.Message} - {ex.StackTrace}", ErrorSeverity.Medium);
            }
        }

        public bool UserAuthenticated
        {
            get => _userAuthenticated;
            set => SetProperty(ref _userAuthenticated, value);
        }

        public bool UseXpressView
        {
            get => _useXpressView;
            set
            {
                SetProperty(ref _useXpressView, value);
                // Every assignment, even one with an unchanged value, also forces UseLoyaltyView
                // to the opposite value. Any later write to UseLoyaltyView must therefore come
                // after this one.
                UseLoyaltyView = !value;
            }
        }

        public bool UseLoyaltyView
        {
            get => _useLoyaltyView;
            set => SetProperty(ref _useLoyaltyView, value);
        }

        public string SpecialBadgeText
        {
            get => _specialBadgeText;
            set => SetProperty(ref _specialBadgeText, value);
        }

        public bool SpecialBadgeVisible
        {
            get => _specialBadgeVisible;
            set => SetProperty(ref _specialBadgeVisible, value);
        }

        public bool SpecialIconVisible
        {
            get => _specialIconVisible;
            set => SetProperty(ref _specialIconVisible, value);
        }

        public string OrdersBadgeText
        {
            get => _ordersBadgeText;
            set => SetProperty(ref _ordersBadgeText, value);
        }

        public bool OrdersBadgeVisible
        {
            get => _ordersBadgeVisible;
            set => SetProperty(ref _ordersBadgeVisible, value);
        }

        public bool OrdersIconVisible
        {
            get => _ordersIconVisible;
            set => SetProperty(ref _ordersIconVisible, value);
        }

        public bool DisplayUpdateMessage
        {
            get => _displayUpdateMessage;
            set => SetProperty(ref _displayUpdateMessage, value);
        }

        public string HeaderUpdateText
        {
            get => _headerUpdateText;
            set => SetProperty(ref _headerUpdateText, value);
        }

        public string ContentUpdateText
        {
            get => _contentUpdateText;
            set => SetProperty(ref _contentUpdateText, value);
        }

        public bool HomeActive
        {
            get => _homeActive;
            set => SetProperty(ref _homeActive, value);
        }

        public bool SpecialsActive
        {
            get => _specialsActive;
            set => SetProperty(ref _specialsActive, value);
        }

        public bool AboutUsActive
        {
            get => _aboutUsActive;
            set => SetProperty(ref _aboutUsActive, value);
        }

        public bool CatalogActive
        {
            get => _catalogActive;
            set => SetProperty(ref _catalogActive, value);
        }
        public int NumberOfIncompleteOrders
        {
            get => _numberOfIncompleteOrders;
            set => SetProperty(ref _numberOfIncompleteOrders, value);
        }

        public bool CatalogVisible
        {
            get => _catalogVisible;
            set => SetProperty(ref _catalogVisible, value);
        }

        #region Commands

        public ICommand SettingsCommand { get; set; }
        public ICommand AcceptUpgrade { get; set; }
        public ICommand RejectUpgrade { get; set; }
        /// <summary>
        /// Typed as Command&lt;object&gt; so the bound tab index can arrive as a CommandParameter
        /// of any type; it is read only through its string form.
        /// </summary>
        public Command<object> TabCommand { get; set; }

        #endregion Commands

        #region Pages

        public List<Order> Orders
        {
            get => _orders;
            set => SetProperty(ref _orders, value);
        }

        public Color OrderBadgeColor
        {
            get => _orderBadgeColor;
            set => SetProperty(ref _orderBadgeColor, value);
        }

        public ShoppingCart Cart
        {
            get => _cart;
            set => SetProperty(ref _cart, value);
        }

        public bool EnableTab
        {
            get => _enableTab;
            set => SetProperty(ref _enableTab, value);
        }

        #endregion Pages
    }
}
