/*
 * Backs the PIN entry screen. LoadAccessCodeInfo copies the signed-up user and the device details
 * into User and picks the prompt and prefilled PIN. Submit validates the PIN, authenticates it,
 * saves the user and marks the settings as logged in, then refreshes the tabs and, with express
 * ordering on, loads the cart or pending orders. Cancel and ForgotPIN do not authenticate: Cancel
 * returns to the logged-out home tab and ForgotPIN asks for the PIN to be resent. Submit and
 * ForgotPIN read User, so LoadAccessCodeInfo must run first.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Views;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class AccessCodeViewModel : BaseViewModel
    {
        string _pinNumber = "";
        string _accessCodeInfo = "";
        bool _isNewUser = true;
        private UniqueUser _user;

        public bool IsNewUser
        {
            get => _isNewUser;
            set => SetProperty(ref _isNewUser, value);
        }

        public string PINNumber { get => _pinNumber; set => SetProperty(ref _pinNumber, value); }

        public string AccessCodeInfo { get => _accessCodeInfo; set => SetProperty(ref _accessCodeInfo, value); }
        public ICommand Submit { get; set; }
        public ICommand Cancel { get; set; }
        public ICommand ForgotPIN { get; set; }

        public UniqueUser User { get => _user; set => SetProperty(ref _user, value); }

        /// <summary>
        /// Sets an initial prompt from the new-user flag; LoadAccessCodeInfo later replaces it with
        /// its own wording.
        /// </summary>
        public AccessCodeViewModel()
        {
            if (Models.Settings.IsNewUser)
            {
                AccessCodeInfo = "We have just sent you a pin via SMS (It should arrive within 5 minutes).";
            }
            else
            {
                AccessCodeInfo = "Please enter the pin which you received during your initial registration. If you have lost your pin, please use the link below to have it sent to you again.";
            }

            InitializeCommands();
        }
        /// <summary>
        /// Builds a fresh UniqueUser instead of keeping the argument, so writing the PIN on Submit
        /// does not change the caller's object. Device fields come from the settings, not from
        /// user.
        /// </summary>
        public void LoadAccessCodeInfo(UniqueUser user)
        {
            IsNewUser = Models.Settings.IsNewUser;
            User = new UniqueUser()
            {
                CustomerId = user.CustomerId,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Phone = user.Phone,
                Email = user.Email,
                PINNumber = user.PINNumber,
                DeviceId = Models.Settings.DeviceId,
                DeviceModel = Models.Settings.DeviceModel,
                Platform = Models.Settings.DevicePlatform,
            };
            // A returning user gets the stored PIN prefilled; a new user gets an empty field
            // because the PIN arrives by SMS.
            if (!IsNewUser)
            {
                PINNumber = User.PINNumber;
            }
            if (IsNewUser)
            {
                PINNumber = string.Empty;
                AccessCodeInfo = "We have just sent you a PIN via SMS (It should arrive within 5 minutes).";
                return;
            }

            PINNumber = User.PINNumber;
            AccessCodeInfo = "Please enter the PIN which you received during your initial registration. If you have lost your PIN, please use the link below to have it sent to you again.";
        }

        private void InitializeCommands()
        {
            Submit = new Command(async () =>
            {
                // IsLoading is reset in the finally block, so every exit path below, including the
                // early returns, clears it.
                IsLoading = true;
                try
                {

                    // An empty PIN shows an alert and stops before any service call.
                    if (string.IsNullOrEmpty(PINNumber))
                    {
                        await Application.Current.MainPage.DisplayAlert("Authentication PIN", "Please input your PIN", "OK");
                        return;
                    }
                    User.PINNumber = PINNumber;

                    // IsBusy guards against a second authentication while one is running; in that
                    // case status stays null and none of the branches below act, so the tap is
                    // ignored.
                    ResultStatus status = null;
                    if (!IsBusy)
                    {
                        IsBusy = true;
                        status = await LoyaltyService.Instance.LoginAuthentication(User);
                        IsBusy = false;
                    }

                    // Only a non-null status with Success counts as a login; the user fields are
                    // copied into the settings before the save is attempted.
                    if (status != null && status.StatusCode == StatusCode.Success)
                    {
                        User.IsLogin = true;
                        Models.Settings.UserId = User.CustomerId;
                        Models.Settings.UserEmail = User.Email;
                        Models.Settings.UserPhone = User.Phone;
                        var textInfo = new CultureInfo("en-AU", false).TextInfo;
                        // A failed save is swallowed: IsLoggedIn is then not set, although UserId,
                        // email and phone were already written.
                        try
                        {
                            await StorageService.Instance.SaveUniqueUserAsync(User);
                            Models.Settings.IsLoggedIn = true;
                        }
                        catch (Exception)
                        {
                        }

                        // Casts the main page to NavigationPage and its current page to
                        // MainTabbedPage; if either cast fails, the outer catch shows the
                        // connection alert.
                        await (((NavigationPage)Application.Current.MainPage).CurrentPage as MainTabbedPage).UpdateAuthentication();
                        // Reuses a cached CustomerView or creates and registers one, so the lookup
                        // by "Customer" two steps later always finds an entry.
                        if (App.TabContents.Any(x => x.Key == "Customer"))
                        {
                            await (App.TabContents["Customer"] as CustomerView).LoadCustomerInfo();
                        }
                        else
                        {
                            var custView = new CustomerView();
                            await custView.LoadCustomerInfo();
                            App.TabContents.Add("Customer", custView);
                        }
                        await (((NavigationPage)Application.Current.MainPage).CurrentPage as MainTabbedPage).ChangeTabAsync("Home", App.TabContents["Customer"]);
                        if (Models.Settings.EnableXpressOrdering)
                        {
                            var shoppingCartService = DependencyService.Resolve<ShoppingCartService>();
                            // A UserId that does not parse leaves customerId at 0, for example
                            // "abc" gives 0, and the cart and order lookups are skipped.
                            int.TryParse(Models.Settings.UserId, out int customerId);
                            if (customerId > 0)
                            {
                                var shoppingCart = await shoppingCartService.GetShoppingCart(customerId);
                                // A non-empty cart takes priority and returns early, so incomplete
                                // orders are only fetched when the cart is null or empty.
                                if (shoppingCart != null && shoppingCart.ShoppingCartItems != null && shoppingCart.ShoppingCartItems.Count > 0)
                                {
                                    (((NavigationPage)Application.Current.MainPage).CurrentPage as MainTabbedPage).SetShoppingCart(shoppingCart);
                                    return;
                                }
                                var orders = await shoppingCartService.GetIncompleteOrders(customerId);
                                // Any Forbidden entry among the orders clears UserId and asks the
                                // user to log in again, without setting pending orders.
                                if (orders.Any(x => x.StatusCode == StatusCode.Forbidden))
                                {
                                    Models.Settings.UserId = string.Empty;
                                    await Application.Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");
                                    return;
                                }
                                (((NavigationPage)Application.Current.MainPage).CurrentPage as MainTabbedPage).SetPendingOrders(orders);

                            }
                        }
                    }
                    else if (status != null)
                    {
                        // A failed status shows the server's message; a null status from the busy
                        // guard shows nothing.
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert("Authentication PIN", status.Message, "OK");
                    }
                }
                catch (Exception)
                {
                    // Any exception in the flow, including the tab and cart steps, is reported as
                    // a connection problem.
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Authentication PIN", "You have internet outage issue, please try again later or fix the connection problem", "OK");
                    return;
                }
                finally
                {
                    IsLoading = false;
                }
            });
            // Switches the Home tab back to the content stored under "HomeNotLogin".
            Cancel = new Command(async () =>
            {
                await (((NavigationPage)Application.Current.MainPage).CurrentPage as MainTabbedPage).ChangeTabAsync("Home", App.TabContents["HomeNotLogin"]);
            });
            // Sends _user, so LoadAccessCodeInfo must have run first; the boolean result chooses
            // between the two messages.
            ForgotPIN = new Command(async () =>
            {
                if (await LoyaltyService.Instance.ForgotPIN(_user))
                {
                    await Application.Current.MainPage.DisplayAlert("Request PIN", "Your PIN has been sent to your mobile number.", "OK");
                    return;
                }
                await Application.Current.MainPage.DisplayAlert("Request PIN", "Your PIN cannot be sent. Please contact the support or check your internet connection.", "OK");
            });
        }
    }
}
