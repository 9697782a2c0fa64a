/*
 * Code-behind of the main page that other parts of the app call to drive its two tab bars, navTab
 * for loyalty and navTabXpress for Xpress ordering. It pushes state into MainPageViewModel and,
 * when a page is registered in App.PageContents under "OrderPage", into that page's
 * OrderViewModel. Most setters write view-model properties directly, while the Update methods
 * first make sure the matching Set method runs on the main thread. Lookups by tab title check each
 * visible bar in turn, and a back press on a first tab asks before closing the app on Android.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class MainTabbedPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent must run first because it creates the named indicator and upgrade
        /// pop-ups that the next lines configure with templates from the other partial file.
        /// </summary>
        public MainTabbedPage()
        {
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            indicator.PopupView.PopupStyle.BorderColor = Color.Transparent;
            indicator.PopupView.ContentTemplate = CreateBusyIndicatorTemplate();
            upgrade.PopupView.HeaderTemplate = CreateUpdateHeaderTemplate();
            upgrade.PopupView.ContentTemplate = CreateUpgradeContentTemplate();
            upgrade.PopupView.FooterTemplate = CreateUpgradeFooterTemplate();
        }

        /// <summary>
        /// Callable from any thread: the alert is queued onto the main thread and this method
        /// returns without waiting for the user to dismiss it.
        /// </summary>
        public void AddMessage(string title, string messageBody)
        {
            Device.BeginInvokeOnMainThread(async () => await DisplayAlert(title, messageBody, "OK"));
        }

        public void PerformAction(string actionName)
        {
            _ = actionName.ToLower().Trim() == "special";
        }

        /// <summary>
        /// Moves the given view's inner Content into the first tab whose title matches exactly and
        /// selects that tab. Returns a description of the selection, or an empty string when no
        /// visible bar has that title. When both bars are visible and match, the Xpress result
        /// replaces the loyalty one.
        /// </summary>
        public string ChangeTab(string tabTitle, ContentView content)
        {
            var message = "";
            if (navTab.IsVisible)
            {
                var newTab = navTab.Items.Where(t => t.Title == tabTitle).FirstOrDefault();
                if (newTab != null)
                {
                    // Only content.Content is moved into the tab, not the ContentView wrapper
                    // passed in.
                    newTab.Content = content.Content;
                    navTab.SelectedIndex = navTab.Items.IndexOf(newTab);
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        //set tab in iOS
                        var index = navTab.Items.IndexOf(newTab);
                        // Because SelectedIndex was just set to index, this test holds, so on iOS
                        // the selection steps to a neighbour and back; with 3 tabs and index 2 it
                        // goes to 0, then returns to 2.
                        if (index == navTab.SelectedIndex)
                        {
                            // Wraps to the first tab when the target is the last one, so index + 1
                            // never goes past Items.Count - 1.
                            if ((index) < navTab.Items.Count - 1)
                            {
                                navTab.SelectedIndex = index + 1;
                            }
                            else
                            {
                                navTab.SelectedIndex = 0;
                            }
                        }
                        navTab.SelectedIndex = index;
                    }
                    message = $"Loyalty Tab {tabTitle} index {navTab.SelectedIndex}";
                }
            }
            if (navTabXpress.IsVisible)
            {
                var newTab = navTabXpress.Items.Where(t => t.Title == tabTitle).FirstOrDefault();
                if (newTab != null)
                {
                    newTab.Content = content.Content;
                    navTabXpress.SelectedIndex = navTabXpress.Items.IndexOf(newTab);
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        //set tab in iOS
                        var index = navTabXpress.Items.IndexOf(newTab);
                        if (index == navTabXpress.SelectedIndex)
                        {
                            if ((index) < navTabXpress.Items.Count - 1)
                            {
                                navTabXpress.SelectedIndex = index + 1;
                            }
                            else
                            {
                                navTabXpress.SelectedIndex = 0;
                            }
                        }
                        navTabXpress.SelectedIndex = index;
                    }
                    message = $"Xpress Tab {tabTitle} index {navTabXpress.SelectedIndex}";
                    // Returns here only when an Xpress tab matched; otherwise execution falls
                    // through with the loyalty message or an empty string.
                    return message;
                }
            }
            return message;
        }

        public async Task ChangeTabAsync(string tabTitle, ContentView content)
        {
            ChangeTab(tabTitle, content);
        }

        /// <summary>
        /// Returns the matching tab's Content cast to ContentView, or null when no visible bar has
        /// the title; the cast throws if the content is another view type. If both bars are visible
        /// and both match, the Xpress tab wins.
        /// </summary>
        public ContentView GetTab(string tabTitle)
        {
            ContentView tabItem = null;
            if (navTab.IsVisible)
            {
                var newTab = navTab.Items.Where(t => t.Title == tabTitle).FirstOrDefault();
                if (newTab != null)
                {
                    tabItem = (ContentView)newTab.Content;
                }
            }
            if (navTabXpress.IsVisible)
            {
                var newTab = navTabXpress.Items.Where(t => t.Title == tabTitle).FirstOrDefault();
                if (newTab != null)
                {
                    tabItem = (ContentView)newTab.Content;
                }
            }
            return tabItem;
        }

        public async Task<ContentView> GetTabAsync(string tabTitle)
        {
            return GetTab(tabTitle);
        }

        /// <summary>
        /// Runs SetAuthentication directly when already on the main thread, otherwise marshals it
        /// there and awaits it.
        /// </summary>
        public async Task UpdateAuthentication()
        {
            if (MainThread.IsMainThread)
            {
                await SetAuthentication();
            }
            else
            {
                await Device.InvokeOnMainThreadAsync(SetAuthentication);
            }
        }

        public async Task SetAuthentication()
        {
            ((MainPageViewModel)this.BindingContext).UserAuthenticated = Models.Settings.IsLoggedIn;
            // A logged-out Xpress user has the cart and pending orders cleared through the null
            // paths of the two setters below.
            if (!Models.Settings.IsLoggedIn && Models.Settings.EnableXpressOrdering)
            {
                await SetShoppingCart(null);
                await SetPendingOrders(null);
            }
        }

        public async Task UpdateViewType()
        {
            // Unlike UpdateAuthentication and UpdateBadge, this always goes through
            // InvokeOnMainThreadAsync, even when called on the main thread.
            await Device.InvokeOnMainThreadAsync(SetViewType);
        }

        /// <summary>
        /// Xpress takes precedence: the loyalty view is used only when loyalty is on and Xpress
        /// ordering is off, so the two view flags are never both true.
        /// </summary>
        public async Task SetViewType()
        {
            ((MainPageViewModel)this.BindingContext).IsXpress = Models.Settings.EnableXpressOrdering;
            ((MainPageViewModel)this.BindingContext).UseXpressView = Models.Settings.EnableXpressOrdering;
            ((MainPageViewModel)this.BindingContext).UseLoyaltyView = Models.Settings.EnableLoyalty && !Models.Settings.EnableXpressOrdering;
        }

        public async Task UpdateBadge()
        {
            if (MainThread.IsMainThread)
            {
                await SetNeedUpdate();
            }
            else
            {
                await Device.InvokeOnMainThreadAsync(SetNeedUpdate);
            }
        }

        /// <summary>
        /// The badge and icon flags are always opposite, so exactly one of them is shown; the badge
        /// text is "new" only while the badge is visible.
        /// </summary>
        public async Task SetNeedUpdate()
        {
            if (Models.Settings.SpecialBadgeVisible)
            {
                ((MainPageViewModel)this.BindingContext).SpecialBadgeText = "new";
            }
            else
            {
                ((MainPageViewModel)this.BindingContext).SpecialBadgeText = string.Empty;
            }
            ((MainPageViewModel)this.BindingContext).SpecialBadgeVisible = Models.Settings.SpecialBadgeVisible;
            ((MainPageViewModel)this.BindingContext).SpecialIconVisible = !Models.Settings.SpecialBadgeVisible;
        }

        /// <summary>
        /// A non-empty list fills the main badge in orange with the order count and shows an order
        /// as pending on the order page. A null or empty list clears the main page's cart, orders
        /// and badge text, and resets the order page only when Xpress ordering is on.
        /// </summary>
        public async Task SetPendingOrders(List<Models.Order> orders)
        {
            //Get OrderViewModel
            ContentPage orderContent = null;
            if (App.PageContents.ContainsKey("OrderPage"))
            {
                orderContent = App.PageContents["OrderPage"];
            }

            if (orders != null && orders.Count > 0)
            {
                ((MainPageViewModel)this.BindingContext).Orders = orders;
                ((MainPageViewModel)this.BindingContext).NumberOfIncompleteOrders = orders.Count;
                ((MainPageViewModel)this.BindingContext).OrderBadgeColor = Color.Orange;
                ((MainPageViewModel)this.BindingContext).OrdersBadgeText = orders.Count.ToString();
                if (orderContent != null)
                {
                    // Only the first order is shown in detail while the count covers all of them,
                    // so 3 orders give badge text "3" and the order page shows orders[0].
                    var pendingOrder = orders[0];
                    // Without a summary, IncompleteOrderTotal keeps whatever value it had before.
                    if (pendingOrder.SummaryTotal != null)
                    {
                        ((OrderViewModel)orderContent.BindingContext).IncompleteOrderTotal = pendingOrder.SummaryTotal.OrderTotal;
                    }
                    ((OrderViewModel)orderContent.BindingContext).Order = pendingOrder;
                    ((OrderViewModel)orderContent.BindingContext).HasPendingOrder = true;
                    ((OrderViewModel)orderContent.BindingContext).NumberOfIncompleteOrders = orders.Count.ToString();
                    ((OrderViewModel)orderContent.BindingContext).ShowCartIcon = true;
                }
            }
            else
            {
                ((MainPageViewModel)this.BindingContext).Cart = null;
                ((MainPageViewModel)this.BindingContext).Orders = null;
                ((MainPageViewModel)this.BindingContext).OrdersBadgeText = string.Empty;
                if (orderContent != null && Models.Settings.EnableXpressOrdering)
                {
                    ((OrderViewModel)orderContent.BindingContext).HasShoppingCart = false;
                    ((OrderViewModel)orderContent.BindingContext).Cart = null;
                    ((OrderViewModel)orderContent.BindingContext).CartTotal = "$0.00";
                    ((OrderViewModel)orderContent.BindingContext).NumberOfCartItems = "0";

                    ((OrderViewModel)orderContent.BindingContext).IncompleteOrderTotal = "$0.00";
                    ((OrderViewModel)orderContent.BindingContext).Order = null;
                    ((OrderViewModel)orderContent.BindingContext).HasPendingOrder = false;
                    ((OrderViewModel)orderContent.BindingContext).NumberOfIncompleteOrders = "0";

                    ((OrderViewModel)orderContent.BindingContext).ShowCartIcon = false;
                }
            }
        }

        /// <summary>
        /// A cart with items sets a teal badge with the item count and copies the totals to the
        /// order page before asking it to load the cart; a null cart clears both pages. A non-null
        /// cart with null or empty items changes nothing.
        /// </summary>
        public async Task SetShoppingCart(ShoppingCart cart)
        {
            ContentPage orderContent = null;
            if (App.PageContents.ContainsKey("OrderPage"))
            {
                orderContent = App.PageContents["OrderPage"];
            }

            if (cart != null)
            {
                if (cart.ShoppingCartItems != null && cart.ShoppingCartItems.Count > 0)
                {
                    ((MainPageViewModel)this.BindingContext).Cart = cart;
                    ((MainPageViewModel)this.BindingContext).OrderBadgeColor = Color.Teal;
                    ((MainPageViewModel)this.BindingContext).OrdersBadgeText = cart.ShoppingCartItems.Count.ToString();
                    if (orderContent != null)
                    {
                        ((OrderViewModel)orderContent.BindingContext).HasShoppingCart = true;
                        ((OrderViewModel)orderContent.BindingContext).Cart = cart;
                        ((OrderViewModel)orderContent.BindingContext).CartTotal = cart.Total;
                        ((OrderViewModel)orderContent.BindingContext).NumberOfCartItems = cart.ShoppingCartItems.Count.ToString();
                        ((OrderViewModel)orderContent.BindingContext).ShowCartIcon = true;
                        ((OrderViewModel)orderContent.BindingContext).DisplayBadgeCatalog = true;
                        // Called last, once HasShoppingCart, Cart and the totals are already set
                        // on the order view model.
                        await ((OrderViewModel)orderContent.BindingContext).LoadShoppingCart();
                    }
                }
            }
            else
            {
                ((MainPageViewModel)this.BindingContext).Cart = null;
                ((MainPageViewModel)this.BindingContext).OrdersBadgeText = string.Empty;
                if (orderContent != null)
                {
                    ((OrderViewModel)orderContent.BindingContext).HasShoppingCart = false;
                    ((OrderViewModel)orderContent.BindingContext).Cart = null;
                    ((OrderViewModel)orderContent.BindingContext).CartTotal = "$0.00";
                    ((OrderViewModel)orderContent.BindingContext).NumberOfCartItems = "0";
                    ((OrderViewModel)orderContent.BindingContext).ShowCartIcon = false;
                }
            }
        }

        public async Task SetIsBusy(bool isBusy)
        {
            ((MainPageViewModel)this.BindingContext).IsBusy = isBusy;
        }

        public async Task ActivateHomeNotLogin()
        {
            ((MainPageViewModel)this.BindingContext).HomeActive = true;
            ((MainPageViewModel)this.BindingContext).SpecialsActive = false;
            ((MainPageViewModel)this.BindingContext).AboutUsActive = false;
            ((MainPageViewModel)this.BindingContext).CatalogActive = false;
        }
        #region OVERRIDE METHODS
        /// <summary>
        /// Handles back only on the first tab of a visible bar, by asking whether to exit.
        /// Returning true marks the press as handled, and this method returns true on every path.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            bool process = false;
            if (navTab.IsVisible && navTab.SelectedIndex == 0)
            {
                process = true;
            }
            if (navTabXpress.IsVisible && navTabXpress.SelectedIndex == 0)
            {
                process = true;
            }
            if (process)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await DisplayAlert("Exit", "Do you really want to exit?", "Yes", "No") == true)
                    {
                        // Closing happens only on Android; on other platforms answering Yes does
                        // nothing further.
                        if (Device.RuntimePlatform.ToLower() == "android")
                        {
                            //Android secific
                            DependencyService.Get<IPlatformMethods>().CloseApp();
                        }
                    }
                });
                return true;
            }
            return true;
        }

        /// <summary>
        /// PrepareMainPage is queued to the main thread each time the page appears and is not
        /// awaited, so OnAppearing returns before it finishes.
        /// </summary>
        protected override void OnAppearing()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                PrepareMainPage();
            });
        }
        #endregion
    }
}
