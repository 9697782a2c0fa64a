/*
 * Handles sign-in for an existing customer. SubmitCommand checks that first name, last name and
 * mobile number are filled, builds a UniqueUser with device details and sends it to
 * LoyaltyService.CustomerLogin. Assigning the result to VerifiedUser runs OnUserVerified through
 * the setter's callback. OnUserVerified either copies the customer id, email and PIN onto the
 * pending user and moves to the access code tab, or tells the user no match was found. LoadingText
 * collects a running trace of these steps, while IsBusy and IsLoading mark the request in
 * progress.
 */
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Views;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        #region "Private properties"

        /// <summary>
        /// Holds the server's answer, while _user is the request built in PerformLogin and later
        /// completed with server fields before it goes to the access code page.
        /// </summary>
        private UniqueUser _verifiedUser;
        private UniqueUser _user;
        private string _firstName = "";
        private string _lastName = "";
        private string _mobileNumber = "";
        private string _email = "";

        #endregion

        public LoginViewModel()
        {

        }

        #region Getter/Setter

        /// <summary>
        /// A new Command is built on every read of this property.
        /// </summary>
        public ICommand SubmitCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await PerformLogin();
                });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Requires a "HomeNotLogin" entry in App.TabContents; the dictionary indexer
                    // throws KeyNotFoundException without it.
                    await ((MainTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).ChangeTabAsync("Home", App.TabContents["HomeNotLogin"]);
                });
            }
        }

        public ICommand TermCondCommand
        {
            get
            {
                return new Command(() =>
                {
                });
            }
        }

        public string FirstName
        {
            get
            {
                return _firstName;
            }

            set
            {
                SetProperty(ref _firstName, value);
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }

            set
            {
                SetProperty(ref _lastName, value);
            }
        }

        public string MobileNumber
        {
            get
            {
                return _mobileNumber;
            }

            set
            {
                SetProperty(ref _mobileNumber, value);
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }

            set
            {
                SetProperty(ref _email, value);
            }
        }

        public UniqueUser VerifiedUser
        {
            get
            {
                return _verifiedUser;
            }

            set
            {
                // Setting this runs OnUserVerified through SetProperty's callback, so
                // PerformLogin's assignment is what drives navigation.
                SetProperty(ref _verifiedUser, value, nameof(VerifiedUser), () =>
                {
                    OnUserVerified();
                });
            }
        }

        #endregion

        #region "Methods"

        private async Task PerformLogin()
        {
            IsLoading = true;

            try
            {
                bool completeDetail = true;

                // Marks the session as an existing-customer login before any field check.
                Settings.IsNewUser = false;

                // Email is not required here; it is filled from the server's answer in
                // OnUserVerified.
                if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName) || string.IsNullOrEmpty(MobileNumber))
                {
                    completeDetail = false;
                    await Application.Current.MainPage.DisplayAlert("Login", "Please input your login details", "OK");
                }

                if (completeDetail)
                {
                    _user = new UniqueUser()
                    {
                        FirstName = FirstName,
                        LastName = LastName,
                        Phone = MobileNumber,
                        DeviceId = Settings.DeviceId,
                        DeviceModel = Settings.DeviceModel,
                        Platform = Settings.DevicePlatform
                    };

                    //Call API verify Phone, FirstName, LastName
                    if (!IsBusy)
                    {
                        // Set here and cleared in OnUserVerified or the catch blocks; while it is
                        // true, a second submit skips the server call.
                        IsBusy = true;
                        LoadingText = "Verifying Customer " + _user.FirstName + " " + _user.LastName + " " + _user.Phone;
                        VerifiedUser = await LoyaltyService.Instance.CustomerLogin(_user);
                       
                    }
                }
            }
            catch (OperationCanceledException ocex)
            {
                _ = ocex;

                // This catch must stay before the general one, since OperationCanceledException
                // derives from Exception and C# rejects a broader catch placed first.
                // Cancellation, such as an HTTP timeout, gets the timeout message.
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Login", "Login timeout, please try again later", "OK");
            }
            catch (Exception ex)
            {
                _ = ex;

                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Login", "There is a problem connecting to the server. Please check your internet connection and try again later.", "OK");                
            }

            // Reached on every path, including the incomplete-details one, because neither catch
            // rethrows.
            IsLoading = false;
        }

        private void OnUserVerified()
        {
            // LoadingText is overwritten here and then appended to, giving a trace of the login
            // steps.
            LoadingText =  "Login is finished processing." + Environment.NewLine;
            if (VerifiedUser != null)
            {
                var page = (MainTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage;

                // The main page's view model is read only to add its tab flags to the trace.
                var vm = (MainPageViewModel)page.BindingContext;

                // A returned user without a customer id counts as not found.
                if (!string.IsNullOrEmpty(VerifiedUser.CustomerId))
                {
                    LoadingText =  "Login is finished processing." + VerifiedUser.CustomerId + Environment.NewLine;
                    _user.CustomerId = VerifiedUser.CustomerId;
                    _user.Email = VerifiedUser.Email;
                    _user.PINNumber = VerifiedUser.PINNumber;
                    LoadingText = "Access Code model is constructed. " + _user.CustomerId + " " + _user.Email + Environment.NewLine;

                    //Mobile Push
                    Settings.SubscriptionTags = $"id:{_user.CustomerId},email:{_user.Email}";
                    // Tags take the form "id:<id>,email:<email>"; emails containing the checked
                    // domain also get ",DEBUG" appended.
                    if (_user.Email.Contains("talreza.com"))
                    {
                        Settings.SubscriptionTags += String.Format($",DEBUG");
                    }
                    LoadingText = LoadingText + "AccessCode page is created by passing model - before navigation to access code. " + VerifiedUser.CustomerId + Environment.NewLine;
                    // Cleared before navigation, so a failure below still leaves it false.
                    IsBusy = false;
                    
                    //Move to access code page.
                    try
                    {
                        if (App.TabContents.ContainsKey("AccessCode"))
                        {

                            var acPage = (AccessCodePage)App.TabContents["AccessCode"];
                            if (acPage != null)
                            {
                                // The access code page receives _user with the server's id, email
                                // and PIN filled in.
                                acPage.LoadAccessCode(_user);

                                LoadingText += $"Loading user in Access Code view and navigate. {((AccessCodeViewModel)acPage.BindingContext).User.CustomerId} EnableTab:{vm.EnableTab} UseXpressView:{vm.UseXpressView} UseLoyaltyView:{vm.UseLoyaltyView}{Environment.NewLine}" ;

                                // ChangeTab's return value is appended to the trace.
                                LoadingText += "Change tab message: " + page.ChangeTab("Home", acPage) ;
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // Navigation errors are reported with the exception message instead of
                        // being rethrown.
                        Application.Current.MainPage.DisplayAlert("Login Process", "Failed to navigate to access code. Exception: " + ex.Message, "OK");
                    }
                }
                else
                {
                    IsBusy = false;

                    Application.Current.MainPage.DisplayAlert("Login", "Unfortunately we could not find you with the details supplied.\nPlease check the details or contact us for assistance.", "OK");

                    // The login tab is shown again so the user can correct the details.
                    if (App.TabContents.ContainsKey("Login"))
                    {
                        var loginView = (LoginPage)App.TabContents["Login"];
                        LoadingText = LoadingText + "Change tab message: " + page.ChangeTab("Home", App.TabContents["Login"]);
                    }
                       
                }
            }
            else
            {
                IsBusy = false;

                Application.Current.MainPage.DisplayAlert("Login", "Unfortunately we could not find you with the details supplied.\nPlease check the details or contact us for assistance.", "OK");
            }
        }

        #endregion
    }
}
