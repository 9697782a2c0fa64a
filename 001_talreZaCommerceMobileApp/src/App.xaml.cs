/*
 * Sets up the application shell and its shared state. The constructor picks a size-specific style
 * dictionary from the static screen size, registers the cart service and wraps MainPage in a
 * NavigationPage. OnStart awaits settings setup, then fills TabContents with one view per tab key.
 * It pushes the tabbed page on top of MainPage, selects the first tab and loads specials. The
 * static dictionaries and URL fields hold process-wide state that views can reach through App.
 */
using System;
using System.Collections.Generic;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Styles;
using talreZa.Commerce.Mobile.App.ViewModels;
using talreZa.Commerce.Mobile.App.Views;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App
{
    public partial class App : Application
    {
        #region Fields

        /// <summary>
        /// Tab views keyed by name, filled in OnStart; the "Customer" entry is added only when the
        /// user was logged in at start.
        /// </summary>
        public static Dictionary<string, ContentView> TabContents = new Dictionary<string, ContentView>();
        public static Dictionary<string, ContentPage> PageContents = new Dictionary<string, ContentPage>();
        /// <summary>
        /// Falls back to a fixed local URL when the environment variable is unset;
        /// BaseAPIServiceUrl below starts with the same value.
        /// </summary>
        public static string InitializeAPIServiceUrl = Environment.GetEnvironmentVariable("TALREZA_API_URL") ?? "http://localhost:5080";
        public static string BaseAPIServiceUrl = InitializeAPIServiceUrl;
        /// <summary>
        /// If never assigned this stays 0, which Utility counts as a small device.
        /// </summary>
        public static double ScreenSizeInInches;

        #endregion Fields

        #region Constructors

        public App()
        {
            InitializeComponent();
            // Screens of 6.5 inches or more get no extra dictionary and keep the base styles.
            if (Utility.IsASmallDevice())
                Resources.MergedDictionaries.Add(SmallDevicesStyle.SharedInstance);
            else if (Utility.IsAMediumDevice())
                Resources.MergedDictionaries.Add(MediumDevicesStyle.SharedInstance);

            DependencyService.Register<ShoppingCartService>();
            MainPage = new NavigationPage(new MainPage());
        }

        #endregion Constructors

        #region Methods

        protected override async void OnStart()
        {
            // Both settings calls finish in this order before any tab view is created.
            await SettingsService.Instance.InitializeSettingService();
            await SettingsService.Instance.InitializeSettings();

            TabContents["HomeNotLogin"] = new HomePage();
            TabContents["SignUp"] = new SignupPage();
            TabContents["Login"] = new LoginPage();
            TabContents["AccessCode"] = new AccessCodePage();
            // Any later change to the login state does not add or remove this entry by itself.
            if (Settings.IsLoggedIn)
                TabContents["Customer"] = new CustomerView();
            TabContents["LoyaltyBenefit"] = new LoyaltyBenefitView();
            TabContents["Specials"] = new SpecialsPage();
            TabContents["AboutUs"] = new AboutPage();

            var mainTabbedPage = new MainTabbedPage();
            PageContents["MainPage"] = mainTabbedPage;
            // The first tab is selected only after the page is on the navigation stack.
            await MainPage.Navigation.PushAsync(mainTabbedPage);
            ((MainPageViewModel)mainTabbedPage.BindingContext).TabCommand.Execute("0");
            // The cast depends on the "Specials" entry set above holding a SpecialsPage.
            await ((SpecialsPage)TabContents["Specials"]).LoadSpecials();
        }

        #endregion Methods
    }
}
