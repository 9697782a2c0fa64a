/*
 * Loads and applies the app's configuration and handles account-level session actions through one
 * shared service object. At startup the API base address is resolved from an initialization
 * endpoint keyed by the app package name. InitializeSettings then pulls store settings and several
 * content topics from the Xpress plugin and copies them into the static Settings store. The
 * logout, clear-data and delete-account methods pair a server call through LoyaltyService with
 * local user records held by StorageService, and change local data only after the server call
 * succeeds. State reaches the rest of the app through the static Settings and Common.Config
 * members rather than through return values.
 */
using talreZa.Commerce.Mobile.App.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace talreZa.Commerce.Mobile.App.Services
{
    /// <summary>
    /// Inherits the GetSingleFromService, PostServiceSingleResult and ValidateError helpers used
    /// below from BaseService.
    /// </summary>
    public class SettingsService : BaseService
    {
        //Singleton Pattern
        private static SettingsService _instance = null;
        /// <summary>
        /// Static, so the service references taken in the constructor are shared through the single
        /// instance; each is fetched only while it is still null.
        /// </summary>
        static StorageService _storageService;
        static LoyaltyService _loyaltyService;

        /// <summary>
        /// Private so that objects are only created through Instance.
        /// </summary>
        private SettingsService()
        {
            if (_storageService == null)
                _storageService = StorageService.Instance;
            if (_loyaltyService == null)
                _loyaltyService = LoyaltyService.Instance;
        }

        public static SettingsService Instance
        {
            get
            {
                // Created on first access and reused on every later read.
                if (_instance == null)
                {
                    _instance = new SettingsService();
                }
                return _instance;
            }
        }


        /// <summary>
        /// Resolves the API base address once. When Settings.BaseAPIServiceUrl already holds a
        /// value, no request is made, so later server changes are only picked up through
        /// ReloadSettingFromAPIService.
        /// </summary>
        public async Task InitializeSettingService()
        {
            if (string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(App.InitializeAPIServiceUrl);
                    // The package name identifies this app to the initialization endpoint; a
                    // non-success status leaves the stored address unchanged.
                    using var response = await client.GetAsync($"/api/initialize/?id={AppInfo.PackageName}");
                    if (response.IsSuccessStatusCode)
                    {
                        var json = response.Content.ReadAsStringAsync().Result;
                        // An empty body, or one rejected by ValidateError, is not deserialized.
                        if (json != "" && ValidateError(json))
                        {
                            var settings = JsonConvert.DeserializeObject<List<AppSetting>>(json);
                            if (settings != null)
                            {

                                foreach (AppSetting setting in settings)
                                {
                                    // Keys are compared in lower case, so App.BaseAPIServiceUrl
                                    // also matches. Every other key is ignored, and if the key
                                    // appears twice the later entry wins.
                                    switch (setting.Key.ToLower())
                                    {
                                        case "app.baseapiserviceurl":
                                            Settings.BaseAPIServiceUrl = setting.Value;
                                            break;
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the same request without the empty-address guard, but stores the result in
        /// Settings.NewBaseAPIServiceUrl, so the address in BaseAPIServiceUrl stays untouched.
        /// </summary>
        public async Task ReloadSettingFromAPIService()
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(App.InitializeAPIServiceUrl);
                using var response = await client.GetAsync($"/api/initialize/?id={AppInfo.PackageName}");
                if (response.IsSuccessStatusCode)
                {
                    var json = response.Content.ReadAsStringAsync().Result;
                    if (json != "" && ValidateError(json))
                    {
                        var settings = JsonConvert.DeserializeObject<List<AppSetting>>(json);
                        if (settings != null)
                        {

                            foreach (AppSetting setting in settings)
                            {
                                switch (setting.Key.ToLower())
                                {
                                    case "app.baseapiserviceurl":
                                        Settings.NewBaseAPIServiceUrl = setting.Value;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        //Synchronized all settings
        public async Task InitializeSettings()
        {
            // Only the server settings request is wrapped in try; an exception from any of the
            // four topic requests below reaches the caller.
            ServerSettings setting = null;

            try
            {
                var serverSettingResponse = await GetSingleFromService<ServerSettings>("/Plugins/Xpress/GetSettings");
                if (serverSettingResponse != null && serverSettingResponse.Data != null)
                {
                    // Only the first element of the returned list is applied.
                    setting = serverSettingResponse.Data.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // When the settings request throws, the stored version fields are reset to empty
                // and zero and the method returns before any topic is fetched; all other settings
                // keep their previous values.
                Settings.AndroidVersionName = string.Empty;
                Settings.AndroidVersionCode = 0;
                Settings.iOSVersionName = string.Empty;
                Settings.iOSBuildNo = 0;
                return;
            }

            // A response with no data skips the copy entirely and leaves every previous setting in
            // place, but the topic requests still run.
            if (setting != null)
            {
                // The notification hub configuration is rebuilt from the same hub name, connection
                // string and project id that are also stored in Settings below.
                Common.Config.NotificationHub = new Common.NotificationHubConfig(setting.HubName, setting.HubConnectionString, setting.ProjectID);
                // The store counts as closed exactly when ordering is disabled:
                // EnableXpressOrdering false gives StoreClosed true.
                Settings.StoreClosed = !setting.EnableXpressOrdering;
                Settings.EnableXpressOrdering = setting.EnableXpressOrdering;
                Settings.EnableRecurringOrder = setting.EnableRecurringOrder;
                Settings.EnableMultiLocation = setting.EnableMultiLocation;
                Settings.EnableFinalizeInStore = setting.EnableFinalizeInStore;
                Settings.CreditBasedLoyaltyEnabled = setting.CreditBasedLoyaltyEnabled;
                Settings.AllowMultipleUser = setting.AllowMultipleUser;
                Settings.AllowRedemption = setting.AllowRedemption;
                Settings.DefaultCategory = setting.DefaultCategory;
                Settings.StartTradingTime = setting.StartTradingTime;
                Settings.EndTradingTime = setting.EndTradingTime;
                Settings.ExcludeTradingTimeFrom = setting.ExcludeTradingTimeFrom;
                Settings.ExcludeTradingTimeTo = setting.ExcludeTradingTimeTo;
                Settings.HideSpecialsAnonymous = setting.HideSpecialsAnonymous;
                Settings.InstoreOrderHistoryNumberOfOrdersToKeep = setting.InstoreOrderHistoryNumberOfOrdersToKeep;
                Settings.NeedUpdate = setting.NeedUpdate;
                Settings.PickupTimeAdditional = setting.PickupTimeAdditional;
                Settings.PickupTimeIncrement = setting.PickupTimeIncrement;
                Settings.ServerModifiedDate = setting.ServerModifiedDate;
                Settings.UseSecureChannel = setting.UseSecureChannel;
                Settings.HubConnectionString = setting.HubConnectionString;
                Settings.HubName = setting.HubName;
                Settings.ProjectID = setting.ProjectID;
                Settings.StoreAddress = setting.StoreAddress;
                Settings.CheckoutCalendarRestrictMaxDaysAhead = setting.CheckoutCalendarRestrictMaxDaysAhead;
                Settings.AndroidVersionName = setting.AndroidVersionName;
                Settings.AndroidVersionCode = setting.AndroidVersionCode;
                Settings.iOSVersionName = setting.iOSVersionName;
                Settings.iOSBuildNo = setting.iOSBuildNo;
                Settings.ForceUpgradeApp = setting.ForceAppUpgrade;
                Settings.UseLocalContent = setting.UseLocalContent;
                Settings.ByPassPINOnExistingUser = setting.ByPassPINOnExistingUser;
                Settings.EnableShopOnlineButton = setting.EnableShopOnlineButton;
                Settings.ShopOnlineButtonText = setting.ShopOnlineButtonText;
                Settings.ShopOnlineUrl = setting.ShopOnlineUrl;
            }

            Topic termsAndCond = null;
            // Each topic below follows the same pattern. The first item is taken, and the stored
            // text is overwritten only when an item is returned, so an empty response keeps the
            // previous body.
            var termsAndCondResponse = await GetSingleFromService<Topic>("/Plugins/Xpress/GetTermsAndCondition");
            if (termsAndCondResponse != null && termsAndCondResponse.Data != null)
            {
                termsAndCond = termsAndCondResponse.Data.FirstOrDefault();
            }

            if (termsAndCond != null)
            {
                // Unlike the payment messages, the terms and loyalty-benefit topics also publish
                // their NeedUpdate flag to Common.Config.
                Common.Config.NeedUpdateTermsCondition = termsAndCond.NeedUpdate;
                Settings.TermsAndCondition = termsAndCond.Body;

            }

            Topic loyaltyBenefit = null;
            var loyaltyBenefitResponse = await GetSingleFromService<Topic>("/Plugins/Xpress/GetLoyaltyBenefits");
            if (loyaltyBenefitResponse != null && loyaltyBenefitResponse.Data != null)
            {
                loyaltyBenefit = loyaltyBenefitResponse.Data.FirstOrDefault();
            }

            if (loyaltyBenefit != null)
            {
                Common.Config.NeedUpdateLoyaltyBenefit = loyaltyBenefit.NeedUpdate;
                Settings.LoyaltyBenefits = loyaltyBenefit.Body;
            }


            Topic paymentResultSuccess = null;
            var paymentResultSuccessResponse = await GetSingleFromService<Topic>("/Plugins/Xpress/GetPaymentResultSuccess");
            if (paymentResultSuccessResponse != null && paymentResultSuccessResponse.Data != null)
            {
                paymentResultSuccess = paymentResultSuccessResponse.Data.FirstOrDefault();
            }

            if (paymentResultSuccess != null)
            {
                Settings.PaymentSucceedMessage = paymentResultSuccess.Body;

            }

            Topic paymentResultFail = null;
            var paymentResultFailResponse = await GetSingleFromService<Topic>("/Plugins/Xpress/GetPaymentResultFail");
            if (paymentResultFailResponse != null && paymentResultFailResponse.Data != null)
            {
                paymentResultFail = paymentResultFailResponse.Data.FirstOrDefault();
            }

            if (paymentResultFail != null)
            {
                Settings.PaymentFailedMessage = paymentResultFail.Body;

            }
        }


        /// <summary>
        /// Logs out the current user on the server, then updates the local user records. It returns
        /// false only when the server call fails, and in that case nothing local is changed.
        /// </summary>
        public async Task<bool> HandleForceLogout()
        {
            var users = await _storageService.GetUniqueUsersAsync();
            // With no stored users the server is not called; only the user id is cleared, and the
            // method still returns true.
            if (users != null && users.Count > 0)
            {
                int custId = 0;
                // An empty or non-numeric user id parses to 0, which is passed to ForceLogout as
                // is.
                int.TryParse(Settings.UserId, out custId);
                var result = await _loyaltyService.ForceLogout(custId);
                if (result == false)
                {
                    await Application.Current.MainPage.DisplayAlert("Logout Error", "Failed to logout user. Please retry again later.", "OK");
                    return false;
                }

                if (Settings.AllowMultipleUser)
                {


                    // Sorting by IsLogin descending puts logged-in records first, so the current
                    // user is deleted and IsLoggedIn is set to false before any other record is
                    // considered. The first remaining record then becomes the active user, and
                    // later ones are skipped because IsLoggedIn is true again. Example: A (logged
                    // in), B, C gives A deleted, B active, C unchanged.
                    foreach (var user in users.OrderByDescending(x => x.IsLogin))
                    {
                        if (user.IsLogin == true)
                        {
                            await _storageService.DeleteUniqueUserAsync(user);
                            Settings.UserId = string.Empty;
                            Settings.IsLoggedIn = false;
                        }
                        else if (!Settings.IsLoggedIn)
                        {
                            user.IsLogin = true;
                            Settings.UserId = user.CustomerId;
                            Settings.IsLoggedIn = true;
                            await _storageService.SaveUniqueUserAsync(user);
                        }
                    }
                }
                else
                {
                    // Without multi-user support only the first stored record is removed. The
                    // settings are cleared only when the delete reports at least one affected row.
                    var uniqueUser = users.FirstOrDefault();
                    if (uniqueUser != null)
                    {
                        var res = await _storageService.DeleteUniqueUserAsync(uniqueUser);
                        if(res > 0)
                        {
                            Settings.UserId = string.Empty;
                            Settings.UserEmail = string.Empty;
                            Settings.IsLoggedIn = false;
                        }
                    }

                }
            }
            else
            {
                Settings.UserId = "";
            }

            return true;
        }


        /// <summary>
        /// Logs out and deletes every stored user, each under its own customer id. A failed server
        /// logout stops the loop at once and returns false: users handled earlier are already
        /// deleted, later ones remain, and the settings are not cleared.
        /// </summary>
        public async Task<bool> HandleClearData()
        {
            var users = await _storageService.GetUniqueUsersAsync();
            // A null list skips everything and still returns true; an empty list skips the loop
            // but still clears the settings.
            if (users != null)
            {
                foreach (var user in users)
                {
                    int custId = 0;
                    int.TryParse(user.CustomerId, out custId);
                    var result = await _loyaltyService.ForceLogout(custId);
                    if (result == false)
                    {
                        await Application.Current.MainPage.DisplayAlert("Logout Error", "Failed to logout user. Please retry again later.", "OK");
                        return false;
                    }

                    await _storageService.DeleteUniqueUserAsync(user); // delete user data
                }
                // Cached content text is cleared together with the session fields.
                Settings.UserId = string.Empty;
                Settings.UserEmail = string.Empty;
                Settings.Special = string.Empty;
                Settings.AboutUs = string.Empty;
                Settings.IsLoggedIn = false;

            }
            return true;
        }

        //request to delete account 
        public async Task<string> RequestDeleteAccount()
        {
            // Stays empty when the request yields no response or throws; after an exception the
            // user also sees an alert.
            string deleteToken = string.Empty;

            try
            {
                int customerId = 0;
                // The id sent is 0 when Settings.UserId is not a number.
                int.TryParse(Settings.UserId, out customerId);
                var req = new
                {
                    customerId = customerId
                };

                var response = await PostServiceSingleResult<string, object>("/Plugins/Loyalty/RequestDeleteAccount", req);
                if (response != null)
                {
                    // The token is returned as the server sent it in Data, which may itself be
                    // null.
                    deleteToken = response.Data;
                }

            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Request Delete Account Error", "Failed to request delete account. Please retry again later.", "OK");
            }

            return deleteToken;
        }

        //delete account 
        public async Task<ResultStatus> DeleteAccount(string deleteAccountToken, string pinNo)
        {
            // Returns the server's ResultStatus rather than the boolean Data, so callers read the
            // outcome from the status. Null means there was no response or an exception was
            // thrown, and an exception also shows an alert.
            ResultStatus result = null;

            try
            {
                int customerId = 0;
                int.TryParse(Settings.UserId, out customerId);
                // The token and PIN are forwarded unchanged, alongside the parsed customer id,
                // which is 0 when the user id is not numeric.
                var req = new
                {
                    customerId = customerId,
                    token = deleteAccountToken,
                    pinNumber = pinNo
                };

                var response = await PostServiceSingleResult<bool, object>("/Plugins/Loyalty/DeleteAccount", req);
                if (response != null)
                {
                    result = response.ResultStatus;
                }

            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Delete Account Error", "Failed to request delete account. Please retry again later.", "OK");
            }

            return result;
        }
        /// <summary>
        /// Fetches the about-us topic on demand; an exception, a missing response or an empty list
        /// yields null.
        /// </summary>
        public async Task<Topic> GetAboutUs()
        {
            Topic aboutUs = null;
            try
            {
                var aboutUsResponse = await GetSingleFromService<Topic>("/Plugins/Xpress/GetAboutUs");
                if (aboutUsResponse != null && aboutUsResponse.Data != null)
                {
                    aboutUs = aboutUsResponse.Data.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {

            }
            return aboutUs;
        }
    }
}
