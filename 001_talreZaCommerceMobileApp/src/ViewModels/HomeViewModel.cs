/*
 * Backs the home screen. The constructor snapshots login and feature flags from Settings. Each
 * command switches the Home tab of the MainTabbedPage to a view cached in App.TabContents and does
 * nothing when that view's key is not registered.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.ViewModels;
using talreZa.Commerce.Mobile.App.Views;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Plain auto-properties set without SetProperty, so changes after construction are not
        /// announced to bindings.
        /// </summary>
        public int CartItemQuantity { get; set; }
        public bool IsIncompleteOrder { get; set; }
        public bool EnableLoyalty { get; set; }
        public bool CartItemQuantityVisibility { get; set; }
        public bool IsUserLoggedIn { get; set; }
        public bool CatalogAvailable { get; set; }
        public bool ShowSpecials { get; set; }
        
        public event EventHandler NavigateButton;

        #endregion

        public HomeViewModel()
        {
            EnableLoyalty = Settings.EnableLoyalty;
            IsUserLoggedIn = Settings.IsLoggedIn;
            // Equivalent to !HideSpecialsAnonymous || IsLoggedIn: specials are hidden only for
            // anonymous users when hiding is on.
            ShowSpecials = !Settings.HideSpecialsAnonymous || (Settings.HideSpecialsAnonymous && Settings.IsLoggedIn);
            InitializeCommands();
        }

        #region Command methods

        private void InitializeCommands()
        {
           NewCustomerCommand = new Command(async () =>
            {

                 if (App.TabContents.ContainsKey("SignUp"))
                 {
                    await ((MainTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).ChangeTabAsync("Home", App.TabContents["SignUp"]);
                 }

            });


            ExistingCustomerCommand = new Command(async () =>
            {
                if (App.TabContents.ContainsKey("Login"))
                {
                    await ((MainTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).ChangeTabAsync("Home", App.TabContents["Login"]);
                }
            });

            LoyaltyBenefitCommand = new Command(async() =>
            {
                // Unlike CustomerViewModel's command, this never creates the benefit view; it only
                // refreshes and shows one that is already cached.
                if (App.TabContents.ContainsKey("LoyaltyBenefit"))
                {
                   await ((LoyaltyBenefitView)App.TabContents["LoyaltyBenefit"]).UpdateLoyaltyBenefit();
                   await ((MainTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).ChangeTabAsync("Home", App.TabContents["LoyaltyBenefit"]);
                }
            });

            
          
        }

        #endregion

        #region Commands

        public ICommand NewCustomerCommand { get; set; }
        public ICommand ExistingCustomerCommand { get; set; }
        public ICommand LoyaltyBenefitCommand { get; set; }

        #endregion
    }
}
