/*
 * Holds app-wide static configuration: the app version, notification hub settings, cached
 * categories and flags for content that needs refreshing.
 */
using System.Collections.ObjectModel;
using talreZa.Commerce.Mobile.App.Models;
using Xamarin.Essentials;

namespace talreZa.Commerce.Mobile.App.Common
{
    public static class Config
    {
        private static string _appVersion;

        public static string AppVersion
        {
            // Reads the installed version string on first use and caches it; a value passed to the
            // setter replaces it.
            get => _appVersion ?? (_appVersion = AppInfo.VersionString);
            set => _appVersion = value;
        }

        public static NotificationHubConfig NotificationHub { get; set; }
        public static ObservableCollection<Category> Categories { get; set; }
        public static bool IsCategoryAvailable { get; set; }
        public static bool NewSpecial { get; set; }
        public static bool NeedUpdateAboutUs { get; set; }
        public static bool NeedUpdateLoyaltyBenefit { get; set; }
        public static bool NeedUpdateTermsCondition { get; set; }
    }
}
