/*
 * Persists user, device, server-driven and content settings through the cross-platform settings
 * plugin, with one static property per stored value. Each getter reads the store under a key equal
 * to the property's own name and returns a fixed default when nothing has been saved. Each setter
 * writes straight away, so values survive restarts. Nothing is cached, and every read goes back to
 * the store. RunCheckVersion is the one property held only in memory.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace talreZa.Commerce.Mobile.App.Models
{
    public static class Settings
    {
        /// <summary>
        /// Evaluated on every access rather than stored in a field, so each property call goes
        /// through CrossSettings.Current.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        #region Setting Constants

        /// <summary>
        /// Keys come from nameof, so each stored key equals its property name. Renaming a property
        /// changes its key, and values saved under the old name are then no longer found.
        /// </summary>
        private const string BaseAPIServiceUrlKey = nameof(BaseAPIServiceUrl);
        private const string NewBaseAPIServiceUrlKey = nameof(NewBaseAPIServiceUrl);
        private const string UserIdKey = nameof(UserId);
        private const string UserEmailKey = nameof(UserEmail);
        private const string UserPhoneKey = nameof(UserPhone);
        private const string IsLoggedInKey = nameof(IsLoggedIn);
        private const string IsNewUserKey = nameof(IsNewUser);
        private const string FirstInstallationKey = nameof(FirstInstallation);
        private const string DeviceIdKey = nameof(DeviceId);
        private const string DeviceModelKey = nameof(DeviceModel);
        private const string DevicePlatformKey = nameof(DevicePlatform);
        private const string SubscriptionTagsKey = nameof(SubscriptionTags);
        private const string EnableLoyaltyKey = nameof(EnableLoyalty);
        private const string EnableXpressOrderingKey = nameof(EnableXpressOrdering);
        private const string StoreClosedKey = nameof(StoreClosed);
        private const string EnableRecurringOrderKey = nameof(EnableRecurringOrder);
        private const string EnableMultiLocationKey = nameof(EnableMultiLocation);
        private const string EnableFinalizeInStoreKey = nameof(EnableFinalizeInStore);
        private const string CreditBasedLoyaltyEnabledKey = nameof(CreditBasedLoyaltyEnabled);
        private const string AllowMultipleUserKey = nameof(AllowMultipleUser);
        private const string AllowRedemptionKey = nameof(AllowRedemption);
        private const string DefaultCategoryKey = nameof(DefaultCategory);
        private const string StartTradingTimeKey = nameof(StartTradingTime);
        private const string EndTradingTimeKey = nameof(EndTradingTime);
        private const string ExcludeTradingTimeFromKey = nameof(ExcludeTradingTimeFrom);
        private const string ExcludeTradingTimeToKey = nameof(ExcludeTradingTimeTo);
        private const string HideSpecialsAnonymousKey = nameof(HideSpecialsAnonymous);
        private const string InstoreOrderHistoryNumberOfOrdersToKeepKey = nameof(InstoreOrderHistoryNumberOfOrdersToKeep);
        private const string NeedUpdateKey = nameof(NeedUpdate);
        private const string PickupTimeAdditionalKey = nameof(PickupTimeAdditional);
        private const string PickupTimeIncrementKey = nameof(PickupTimeIncrement);
        private const string ServerModifiedDateKey = nameof(ServerModifiedDate);
        private const string UseSecureChannelKey = nameof(UseSecureChannel);
        private const string HubConnectionStringKey = nameof(HubConnectionString);
        private const string HubNameKey = nameof(HubName);
        private const string ProjectIDKey = nameof(ProjectID);
        private const string StoreAddressKey = nameof(StoreAddress);
        private const string CheckoutCalendarRestrictMaxDaysAheadKey = nameof(CheckoutCalendarRestrictMaxDaysAhead);
        private const string AndroidVersionNameKey = nameof(AndroidVersionName);
        private const string AndroidVersionCodeKey = nameof(AndroidVersionCode);
        private const string iOSVersionNameKey = nameof(iOSVersionName);
        private const string iOSBuildNoKey = nameof(iOSBuildNo);
        /// <summary>
        /// The key follows the property name ForceUpgradeApp, not the ForceAppUpgrade spelling used
        /// in ServerSettings.
        /// </summary>
        private const string ForceUpgradeAppKey = nameof(ForceUpgradeApp);
        private const string UseLocalContentKey = nameof(UseLocalContent);
        private const string ByPassPINOnExistingUserKey = nameof(ByPassPINOnExistingUser);
        private const string EnableShopOnlineButtonKey = nameof(EnableShopOnlineButton);
        private const string ShopOnlineButtonTextKey = nameof(ShopOnlineButtonText);
        private const string ShopOnlineUrlKey = nameof(ShopOnlineUrl);
        private const string TermsAndConditionKey = nameof(TermsAndCondition);
        private const string LoyaltyBenefitsKey = nameof(LoyaltyBenefits);
        private const string PaymentSucceedMessageKey = nameof(PaymentSucceedMessage);
        private const string PaymentFailedMessageKey = nameof(PaymentFailedMessage);
        private const string SpecialKey = nameof(Special);
        private const string LastModifiedSpecialKey = nameof(LastModifiedSpecial);
        private const string SpecialBadgeVisibleKey = nameof(SpecialBadgeVisible);
        private const string AboutUsKey = nameof(AboutUs);

        #endregion

        /// <summary>
        /// A plain auto-property that is never written to the store, so it returns to true each
        /// time the process starts.
        /// </summary>
        public static bool RunCheckVersion { get; set; } = true;

        /// <summary>
        /// The type of the default argument picks which typed overload reads the key, so each key
        /// has to be read and written with one type. This persisted URL is separate from the static
        /// BaseAPIServiceUrl field on App.
        /// </summary>
        public static string BaseAPIServiceUrl { get => AppSettings.GetValueOrDefault(BaseAPIServiceUrlKey, string.Empty); set => AppSettings.AddOrUpdateValue(BaseAPIServiceUrlKey, value); }
        public static string NewBaseAPIServiceUrl { get => AppSettings.GetValueOrDefault(NewBaseAPIServiceUrlKey, string.Empty); set => AppSettings.AddOrUpdateValue(NewBaseAPIServiceUrlKey, value); }
        /// <summary>
        /// User fields default to an empty string when unset, so a saved empty value cannot be told
        /// apart from no value.
        /// </summary>
        public static string UserId { get => AppSettings.GetValueOrDefault(UserIdKey, string.Empty); set => AppSettings.AddOrUpdateValue(UserIdKey, value); }
        public static string UserEmail { get => AppSettings.GetValueOrDefault(UserEmailKey, string.Empty); set => AppSettings.AddOrUpdateValue(UserEmailKey, value); }
        public static string UserPhone { get => AppSettings.GetValueOrDefault(UserPhoneKey, string.Empty); set => AppSettings.AddOrUpdateValue(UserPhoneKey, value); }
        /// <summary>
        /// Defaults to false. App.OnStart reads it once to decide whether to create the customer
        /// tab, so a later change does not add or remove that tab by itself.
        /// </summary>
        public static bool IsLoggedIn { get => AppSettings.GetValueOrDefault(IsLoggedInKey, false); set => AppSettings.AddOrUpdateValue(IsLoggedInKey, value); }
        public static bool IsNewUser { get => AppSettings.GetValueOrDefault(IsNewUserKey, false); set => AppSettings.AddOrUpdateValue(IsNewUserKey, value); }
        /// <summary>
        /// Defaults to true, so a fresh install reads true until some code writes false.
        /// </summary>
        public static bool FirstInstallation { get => AppSettings.GetValueOrDefault(FirstInstallationKey, true); set => AppSettings.AddOrUpdateValue(FirstInstallationKey, value); }
        /// <summary>
        /// Device fields default to empty strings.
        /// </summary>
        public static string DeviceId { get => AppSettings.GetValueOrDefault(DeviceIdKey, string.Empty); set => AppSettings.AddOrUpdateValue(DeviceIdKey, value); }
        public static string DeviceModel { get => AppSettings.GetValueOrDefault(DeviceModelKey, string.Empty); set => AppSettings.AddOrUpdateValue(DeviceModelKey, value); }
        public static string DevicePlatform { get => AppSettings.GetValueOrDefault(DevicePlatformKey, string.Empty); set => AppSettings.AddOrUpdateValue(DevicePlatformKey, value); }
        public static string SubscriptionTags { get => AppSettings.GetValueOrDefault(SubscriptionTagsKey, string.Empty); set => AppSettings.AddOrUpdateValue(SubscriptionTagsKey, value); }
        /// <summary>
        /// Unlike the other flags, EnableLoyalty and StoreClosed default to true, so a store with
        /// nothing saved reports loyalty on and the shop closed.
        /// </summary>
        public static bool EnableLoyalty { get => AppSettings.GetValueOrDefault(EnableLoyaltyKey, true); set => AppSettings.AddOrUpdateValue(EnableLoyaltyKey, value); }
        /// <summary>
        /// These feature flags default to false until a value is saved.
        /// </summary>
        public static bool EnableXpressOrdering { get => AppSettings.GetValueOrDefault(EnableXpressOrderingKey, false); set => AppSettings.AddOrUpdateValue(EnableXpressOrderingKey, value); }
        public static bool StoreClosed { get => AppSettings.GetValueOrDefault(StoreClosedKey, true); set => AppSettings.AddOrUpdateValue(StoreClosedKey, value); }
        public static bool EnableRecurringOrder { get => AppSettings.GetValueOrDefault(EnableRecurringOrderKey, false); set => AppSettings.AddOrUpdateValue(EnableRecurringOrderKey, value); }
        public static bool EnableMultiLocation { get => AppSettings.GetValueOrDefault(EnableMultiLocationKey, false); set => AppSettings.AddOrUpdateValue(EnableMultiLocationKey, value); }
        public static bool EnableFinalizeInStore { get => AppSettings.GetValueOrDefault(EnableFinalizeInStoreKey, false); set => AppSettings.AddOrUpdateValue(EnableFinalizeInStoreKey, value); }
        public static bool CreditBasedLoyaltyEnabled { get => AppSettings.GetValueOrDefault(CreditBasedLoyaltyEnabledKey, false); set => AppSettings.AddOrUpdateValue(CreditBasedLoyaltyEnabledKey, value); }
        public static bool AllowMultipleUser { get => AppSettings.GetValueOrDefault(AllowMultipleUserKey, false); set => AppSettings.AddOrUpdateValue(AllowMultipleUserKey, value); }
        public static bool AllowRedemption { get => AppSettings.GetValueOrDefault(AllowRedemptionKey, false); set => AppSettings.AddOrUpdateValue(AllowRedemptionKey, value); }
        /// <summary>
        /// Integer settings default to 0, except PickupTimeIncrement, which defaults to 15.
        /// </summary>
        public static int DefaultCategory { get => AppSettings.GetValueOrDefault(DefaultCategoryKey, 0); set => AppSettings.AddOrUpdateValue(DefaultCategoryKey, value); }
        /// <summary>
        /// Trading times are stored as raw strings and are empty when unset; no parsing happens
        /// here.
        /// </summary>
        public static string StartTradingTime { get => AppSettings.GetValueOrDefault(StartTradingTimeKey, string.Empty); set => AppSettings.AddOrUpdateValue(StartTradingTimeKey, value); }
        public static string EndTradingTime { get => AppSettings.GetValueOrDefault(EndTradingTimeKey, string.Empty); set => AppSettings.AddOrUpdateValue(EndTradingTimeKey, value); }
        public static string ExcludeTradingTimeFrom { get => AppSettings.GetValueOrDefault(ExcludeTradingTimeFromKey, string.Empty); set => AppSettings.AddOrUpdateValue(ExcludeTradingTimeFromKey, value); }
        public static string ExcludeTradingTimeTo { get => AppSettings.GetValueOrDefault(ExcludeTradingTimeToKey, string.Empty); set => AppSettings.AddOrUpdateValue(ExcludeTradingTimeToKey, value); }
        public static bool HideSpecialsAnonymous { get => AppSettings.GetValueOrDefault(HideSpecialsAnonymousKey, false); set => AppSettings.AddOrUpdateValue(HideSpecialsAnonymousKey, value); }
        public static int InstoreOrderHistoryNumberOfOrdersToKeep { get => AppSettings.GetValueOrDefault(InstoreOrderHistoryNumberOfOrdersToKeepKey, 0); set => AppSettings.AddOrUpdateValue(InstoreOrderHistoryNumberOfOrdersToKeepKey, value); }
        public static bool NeedUpdate { get => AppSettings.GetValueOrDefault(NeedUpdateKey, false); set => AppSettings.AddOrUpdateValue(NeedUpdateKey, value); }
        public static int PickupTimeAdditional { get => AppSettings.GetValueOrDefault(PickupTimeAdditionalKey, 0); set => AppSettings.AddOrUpdateValue(PickupTimeAdditionalKey, value); }
        /// <summary>
        /// The non-zero default of 15 applies whenever no increment has been saved.
        /// </summary>
        public static int PickupTimeIncrement { get => AppSettings.GetValueOrDefault(PickupTimeIncrementKey, 15); set => AppSettings.AddOrUpdateValue(PickupTimeIncrementKey, value); }
        /// <summary>
        /// Kept as a string, so any comparison with a newer server value is up to the caller.
        /// </summary>
        public static string ServerModifiedDate { get => AppSettings.GetValueOrDefault(ServerModifiedDateKey, string.Empty); set => AppSettings.AddOrUpdateValue(ServerModifiedDateKey, value); }
        public static bool UseSecureChannel { get => AppSettings.GetValueOrDefault(UseSecureChannelKey, false); set => AppSettings.AddOrUpdateValue(UseSecureChannelKey, value); }
        /// <summary>
        /// Hub name, connection string and project id are the same three values that
        /// NotificationHubConfig takes in its constructor.
        /// </summary>
        public static string HubConnectionString { get => AppSettings.GetValueOrDefault(HubConnectionStringKey, string.Empty); set => AppSettings.AddOrUpdateValue(HubConnectionStringKey, value); }
        public static string HubName { get => AppSettings.GetValueOrDefault(HubNameKey, string.Empty); set => AppSettings.AddOrUpdateValue(HubNameKey, value); }
        public static string ProjectID { get => AppSettings.GetValueOrDefault(ProjectIDKey, string.Empty); set => AppSettings.AddOrUpdateValue(ProjectIDKey, value); }
        public static string StoreAddress { get => AppSettings.GetValueOrDefault(StoreAddressKey, string.Empty); set => AppSettings.AddOrUpdateValue(StoreAddressKey, value); }
        /// <summary>
        /// Defaults to 0 when unset.
        /// </summary>
        public static int CheckoutCalendarRestrictMaxDaysAhead { get => AppSettings.GetValueOrDefault(CheckoutCalendarRestrictMaxDaysAheadKey, 0); set => AppSettings.AddOrUpdateValue(CheckoutCalendarRestrictMaxDaysAheadKey, value); }
        /// <summary>
        /// Version names default to empty and version numbers to 0.
        /// </summary>
        public static string AndroidVersionName { get => AppSettings.GetValueOrDefault(AndroidVersionNameKey, string.Empty); set => AppSettings.AddOrUpdateValue(AndroidVersionNameKey, value); }
        public static int AndroidVersionCode { get => AppSettings.GetValueOrDefault(AndroidVersionCodeKey, 0); set => AppSettings.AddOrUpdateValue(AndroidVersionCodeKey, value); }
        public static string iOSVersionName { get => AppSettings.GetValueOrDefault(iOSVersionNameKey, string.Empty); set => AppSettings.AddOrUpdateValue(iOSVersionNameKey, value); }
        public static int iOSBuildNo { get => AppSettings.GetValueOrDefault(iOSBuildNoKey, 0); set => AppSettings.AddOrUpdateValue(iOSBuildNoKey, value); }
        public static bool ForceUpgradeApp { get => AppSettings.GetValueOrDefault(ForceUpgradeAppKey, false); set => AppSettings.AddOrUpdateValue(ForceUpgradeAppKey, value); }
        /// <summary>
        /// These flags default to false.
        /// </summary>
        public static bool UseLocalContent { get => AppSettings.GetValueOrDefault(UseLocalContentKey, false); set => AppSettings.AddOrUpdateValue(UseLocalContentKey, value); }
        public static bool ByPassPINOnExistingUser { get => AppSettings.GetValueOrDefault(ByPassPINOnExistingUserKey, false); set => AppSettings.AddOrUpdateValue(ByPassPINOnExistingUserKey, value); }
        public static bool EnableShopOnlineButton { get => AppSettings.GetValueOrDefault(EnableShopOnlineButtonKey, false); set => AppSettings.AddOrUpdateValue(EnableShopOnlineButtonKey, value); }
        /// <summary>
        /// Button text and URL default to empty strings.
        /// </summary>
        public static string ShopOnlineButtonText { get => AppSettings.GetValueOrDefault(ShopOnlineButtonTextKey, string.Empty); set => AppSettings.AddOrUpdateValue(ShopOnlineButtonTextKey, value); }
        public static string ShopOnlineUrl { get => AppSettings.GetValueOrDefault(ShopOnlineUrlKey, string.Empty); set => AppSettings.AddOrUpdateValue(ShopOnlineUrlKey, value); }
        /// <summary>
        /// Content text fields default to empty, so an empty read means either nothing was saved or
        /// an empty value was saved.
        /// </summary>
        public static string TermsAndCondition { get => AppSettings.GetValueOrDefault(TermsAndConditionKey, string.Empty); set => AppSettings.AddOrUpdateValue(TermsAndConditionKey, value); }
        public static string LoyaltyBenefits { get => AppSettings.GetValueOrDefault(LoyaltyBenefitsKey, string.Empty); set => AppSettings.AddOrUpdateValue(LoyaltyBenefitsKey, value); }
        public static string PaymentSucceedMessage { get => AppSettings.GetValueOrDefault(PaymentSucceedMessageKey, string.Empty); set => AppSettings.AddOrUpdateValue(PaymentSucceedMessageKey, value); }
        public static string PaymentFailedMessage { get => AppSettings.GetValueOrDefault(PaymentFailedMessageKey, string.Empty); set => AppSettings.AddOrUpdateValue(PaymentFailedMessageKey, value); }
        /// <summary>
        /// Specials data and its last-modified marker are stored as plain strings.
        /// </summary>
        public static string Special { get => AppSettings.GetValueOrDefault(SpecialKey, string.Empty); set => AppSettings.AddOrUpdateValue(SpecialKey, value); }
        public static string LastModifiedSpecial { get => AppSettings.GetValueOrDefault(LastModifiedSpecialKey, string.Empty); set => AppSettings.AddOrUpdateValue(LastModifiedSpecialKey, value); }
        /// <summary>
        /// Defaults to false, so the badge reads hidden until something sets it.
        /// </summary>
        public static bool SpecialBadgeVisible { get => AppSettings.GetValueOrDefault(SpecialBadgeVisibleKey, false); set => AppSettings.AddOrUpdateValue(SpecialBadgeVisibleKey, value); }
        /// <summary>
        /// Defaults to an empty string like the other content fields.
        /// </summary>
        public static string AboutUs { get => AppSettings.GetValueOrDefault(AboutUsKey, string.Empty); set => AppSettings.AddOrUpdateValue(AboutUsKey, value); }
    }
}
