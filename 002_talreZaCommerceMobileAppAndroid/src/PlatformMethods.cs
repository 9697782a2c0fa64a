using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Plugin.Settings;
using Syncfusion.ListView.XForms;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(talreZa.Commerce.Mobile.App.Droid.PlatformMethods))]

namespace talreZa.Commerce.Mobile.App.Droid
{
    public class PlatformMethods : IPlatformMethods, IDviceSpecificMethodService
    {
        #region Methods

        public Thickness GetSafeAreaInset()
        {
            return new Thickness(0);
        }

        public string GetDeviceID()
        {
            var id = CrossSettings.Current.GetValueOrDefault("android_id", string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N").Substring(0, 16);
                CrossSettings.Current.AddOrUpdateValue("android_id", id);
            }
            return id;
        }

        public string GetBaseUrl()
        {
            return "file:///android_asset/";
        }

        public string GetAppVersion()
        {
            Config.AppVersion = AppInfo.VersionString;
            return Config.AppVersion;
        }

        public async Task<bool> NewVersionAvailable()
        {
            int.TryParse(AppInfo.BuildString, out int installedVersionCode);
            return Settings.AndroidVersionCode > installedVersionCode;
        }

        public void UpdateApp()
        {
            Launcher.OpenAsync(new Uri($"market://details?id={AppInfo.PackageName}"));
        }

        public void CloseApp()
        {
            Platform.CurrentActivity?.Finish();
        }

        public void DisableScrolling(SfListView listView)
        {
            listView.IsScrollingEnabled = false;
        }

        public void LockLandscape(bool isLocked)
        {
            Platform.CurrentActivity.RequestedOrientation = isLocked ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
        }

        #endregion Methods
    }
}
