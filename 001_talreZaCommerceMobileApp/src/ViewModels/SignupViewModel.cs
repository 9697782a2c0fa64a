/*
 * Collects sign-up details from bound properties, registers them with the loyalty service, then
 * logs the same user in and routes the result into the access-code tab. The SignUp command sets
 * IsLoading and Settings.IsNewUser, then PerformSignUp validates the input and calls UserRegister
 * followed by CustomerLogin. Assigning the login result to VerifiedUser triggers OnUserVerified
 * through SetProperty's callback. _user is shared between those two steps: PerformSignUp builds
 * it, and OnUserVerified copies the server's customer id, email and PIN onto it before handing it
 * to the access-code page. A separate pair of commands loads the terms text into an HTML web view
 * source and shows or hides its popup.
 */
using System;
using Xamarin.Forms;
using System.Windows.Input;
using talreZa.Commerce.Mobile.App.Models;
using System.Threading.Tasks;
using talreZa.Commerce.Mobile.App.Views;
using System.Net.Http;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    /// <summary>
    /// SignupViewModel handling abstraction of sign up for UI
    /// </summary>
    public class SignupViewModel : BaseViewModel
    {
        private const int _smallWidthResolution = 829;
        private const int _smallHeightResolution = 1793;
        private const int _mediumWidthResolution = 1440;
        private const int _mediumHeightResolution = 2688;
        private bool _displayPopup = false;
        private string _termCondText;
        private string _firstName;
        private string _lastName;
        private string _mobileNumber;
        private string _email;
        private HtmlWebViewSource _htmlSource;
        private UniqueUser _verifiedUser;
        private UniqueUser _user;

        /// <summary>
        /// SignupViewModel constructor
        /// </summary>
        public SignupViewModel()
        {
            // HtmlSource must exist before the terms command runs, because LoadTermsAndCond sets
            // Html and BaseUrl on this instance rather than replacing it.
            HtmlSource = new HtmlWebViewSource();
            InitializeCommands();
        }

        /// <summary>
        /// TermCondCommand property
        /// </summary>
        public ICommand TermCondCommand { get; set; }
        /// <summary>
        /// SignUp property
        /// </summary>
        public ICommand SignUp { get; set; }
        /// <summary>
        /// Cancel property
        /// </summary>
        public ICommand Cancel { get; set; }
        /// <summary>
        /// CloseTermsAndCond property
        /// </summary>
        public ICommand CloseTermsAndCond { get; set; }
        /// <summary>
        /// DisplayPopup property
        /// </summary>
        public bool DisplayPopup
        {
            get => _displayPopup;
            set => SetProperty(ref _displayPopup, value);
        }

        public string TermCondText
        {
            get => _termCondText;
            set => SetProperty(ref _termCondText, value);
        }

        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        public string MobileNumber
        {
            get => _mobileNumber;
            set => SetProperty(ref _mobileNumber, value);
        }
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public HtmlWebViewSource HtmlSource
        {
            get => _htmlSource;
            set => SetProperty(ref _htmlSource, value);
        }

        public UniqueUser VerifiedUser
        {
            get => _verifiedUser;
            // The extra callback makes OnUserVerified run when SetProperty applies a new value, so
            // assigning the login result is what drives navigation.
            set => SetProperty(ref _verifiedUser, value, nameof(VerifiedUser), () => OnUserVerified());
        }

        private void InitializeCommands()
        {
            // The terms HTML is built before the popup is shown, so the popup opens with the
            // freshly built content.
            TermCondCommand = new Command(async () => {
                await UpdateTermsAndCond();
                DisplayPopup = true;
            });
            CloseTermsAndCond = new Command(() =>
            {
                DisplayPopup = false;
            });
            // Cancel switches the tabbed page's Home tab back to the page registered under
            // "HomeNotLogin" in App.TabContents.
            Cancel = new Command(async () =>
                 await ((App.Current.MainPage as NavigationPage).CurrentPage as MainTabbedPage).ChangeTabAsync("Home", App.TabContents["HomeNotLogin"])
            );
            SignUp = new Command(async () =>
            {
                // IsNewUser is set before the request, so it stays true even if registration fails
                // or is rejected.
                IsLoading = true;
                Settings.IsNewUser = true;
                await PerformSignUp();
                IsLoading = false;
            });
        }

        private async Task PerformSignUp()
        {
            // _user is built before validation so that OnUserVerified can later reuse the same
            // object; device details come from Settings.
            _user = new UniqueUser
            {
                FirstName = FirstName,
                LastName = LastName,
                Phone = MobileNumber,
                Email = Email,
                DeviceId = Models.Settings.DeviceId,
                DeviceModel = Models.Settings.DeviceModel,
                Platform = Models.Settings.DevicePlatform
            };

            bool completeDetail = true;
            
            // Any empty field shows an alert and clears completeDetail; execution still enters the
            // try block, where the flag skips the service calls.
            if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName) || string.IsNullOrEmpty(MobileNumber) || string.IsNullOrEmpty(Email))
            {
                completeDetail = false;
                await App.Current.MainPage.DisplayAlert("Registration", "Please complete your details", "OK");
            }
            try
            {
                if (completeDetail)
                {
                    var registerResult = await Services.LoyaltyService.Instance.UserRegister(_user);
                    if (registerResult != null)
                    {
                        // Only a Success status moves on to login; any other status is shown as
                        // its name and message joined by a dash, e.g. status X with message Y
                        // appears as "X-Y".
                        if (registerResult.StatusCode == Services.StatusCode.Success)
                        {
                            // The IsBusy guard stops a second tap from starting a parallel login
                            // while one is in flight; when busy, login is silently skipped.
                            if (!IsBusy)
                            {
                                IsBusy = true;
                                LoadingText = $"Verifying Customer {_user.FirstName} {_user.LastName} {_user.Phone}";
                                // Assigning here fires OnUserVerified, which takes over the status
                                // text, the IsBusy reset and navigation.
                                VerifiedUser = await Services.LoyaltyService.Instance.CustomerLogin(_user);
                            }
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert("Registration", $"{registerResult.StatusCode.ToString()}-{registerResult.Message}", "OK");
                        }
                    }
                    else
                    {
                        await App.Current.MainPage.DisplayAlert("Registration", "Failed to register new user", "OK");
                    }
                }
            }
            catch (OperationCanceledException ocEx)
            {
                _ = ocEx;
                IsBusy = false;
                await App.Current.MainPage.DisplayAlert("Registration", "Registration timeout, please try again later", "OK");
            }
            catch (Exception ex)
            {
                _ = ex;
                IsBusy = false;
                await App.Current.MainPage.DisplayAlert("Registration", "You have internet outage issue, please try again later or fix the connection problem", "OK");
            }
        }

        private async Task UpdateTermsAndCond()
        {
            // Building the HTML is dispatched to the main thread because it changes bound
            // properties and the web view source.
            await Device.InvokeOnMainThreadAsync(LoadTermsAndCond);
        }

        private async Task LoadTermsAndCond()
        {
            // Settings.TermsAndCondition is embedded inside a padded div, with a viewport meta tag
            // setting the initial scale to 1.
            TermCondText = $"<html>" +
                $"<head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head>" +
                $"<body>" +
                $"<div style=\"padding:5px !important;\">{Models.Settings.TermsAndCondition}</div>" +
                $"</body></html>";

            // Both quoting styles of target="_blank" are stripped, so links carry no new-window
            // target.
            HtmlSource.Html = TermCondText
               .Replace("target=\"_blank\"", "")
               .Replace("target='_blank'", "");

            // BaseUrl comes from the platform-specific IPlatformMethods service, so relative
            // references in the HTML resolve on each platform.
            HtmlSource.BaseUrl = DependencyService.Get<Services.IPlatformMethods>().GetBaseUrl();
        }

        void OnUserVerified()
        {
            LoadingText = $"Sign Up is finished processing." + Environment.NewLine;
            // Success needs both a non-null login result and a non-empty CustomerId; either
            // failure shows the same registration alert and clears IsBusy.
            if (VerifiedUser != null )
            {
                if (!string.IsNullOrEmpty(VerifiedUser.CustomerId))
                {
                    LoadingText = $"Sign Up is finished processing.{VerifiedUser.CustomerId}" + Environment.NewLine;
                    // user is the same object as _user, so these assignments update the
                    // registration model in place.
                    UniqueUser user = _user;
                    user.CustomerId = VerifiedUser.CustomerId;
                    user.Email = VerifiedUser.Email;
                    user.PINNumber = VerifiedUser.PINNumber;
                    LoadingText = $"Access Code model is constructed. {user.CustomerId} {user.Email}" + Environment.NewLine;
                    // Subscription tags take the form id:<customerId>,email:<email>; an email
                    // containing the marker checked below also gets a trailing DEBUG tag.
                    Settings.SubscriptionTags = $"id:{user.CustomerId},email:{user.Email}";
                    if (user.Email.Contains("talreza.example")) {
                        Settings.SubscriptionTags += $",DEBUG";
                    }
                    LoadingText += $"AccessCode page is created by passing model - before navigation to access code. {VerifiedUser.CustomerId}" + Environment.NewLine;
                    
                    // IsBusy is cleared before navigation, so a later failure in the try block
                    // still leaves the view model free.
                    IsBusy = false;

                    try
                    {

                        // Navigation happens only when an AccessCode page is registered in
                        // App.TabContents; otherwise the method ends after setting status text.
                        if (App.TabContents.ContainsKey("AccessCode"))
                        {
                            AccessCodePage accessCodePage = (AccessCodePage)App.TabContents["AccessCode"];
                            if (accessCodePage != null)
                            {
                                // The page is loaded with the user before the tab switch, so it
                                // shows this user's data when it becomes the Home tab.
                                accessCodePage.LoadAccessCode(user);
                                MainTabbedPage mainTab = (App.Current.MainPage as NavigationPage).CurrentPage as MainTabbedPage;
                                var mainPageViewModel = (MainPageViewModel)mainTab.BindingContext;
                                // LoadingText accumulates diagnostic lines here, including the
                                // main page view model's tab flags and ChangeTab's return value.
                                LoadingText += $"Loading user in Access Code view and navigate. {((AccessCodeViewModel)accessCodePage.BindingContext).User.CustomerId} " +
                                    $"EnableTab:{mainPageViewModel.EnableTab} UseXpressView:{mainPageViewModel.UseXpressView} UseLoyaltyView:{mainPageViewModel.UseLoyaltyView}" +
                                    $"{Environment.NewLine}";
                                LoadingText += $"Change tab message: {mainTab.ChangeTab("Home", accessCodePage)}";
                            }
                        }
                    }
                    catch (Exception anyEx)
                    {
                        // The alert is not awaited, since OnUserVerified runs synchronously from
                        // the property setter.
                        App.Current.MainPage.DisplayAlert("Sign Up Process", "Failed to navigate to access code. Exception: " + anyEx.Message, "OK");                       
                    }
                }
                else
                {
                    IsBusy = false;
                    App.Current.MainPage.DisplayAlert("Registration", $"Unfortunately we could not register you with the details supplied.\nPlease check the details or contact us for assistance.", "OK");
                    return;
                }
            }
            else
            {
                IsBusy = false;
                App.Current.MainPage.DisplayAlert("Registration", $"Unfortunately we could not register you with the details supplied.\nPlease check the details or contact us for assistance.", "OK");
            }
            
        }
    }
}
