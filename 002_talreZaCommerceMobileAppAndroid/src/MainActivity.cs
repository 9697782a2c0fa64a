/*
 * Hosts the Xamarin.Forms app. OnCreate deletes the Firebase messaging token, initializes
 * Essentials, Forms and the popup renderer, and stores the screen's physical diagonal in inches on
 * App before loading it. After loading, a notification channel is created only if Google Play
 * services are available. On API 33 and above, OnCreate requests the post-notifications permission
 * if it is missing, and OnRequestPermissionsResult handles the reply by its request code. Intents
 * delivered to the running activity pass their "message" extra to the main tabbed page registered
 * in App.PageContents.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using talreZa.Commerce.Mobile.App.Services;
using FormsApplication = Xamarin.Forms.Application;
using System;
using Syncfusion.XForms.Android.PopupLayout;


namespace talreZa.Commerce.Mobile.App.Droid
{
	[Activity(Label = "@string/app_name", Icon = "@mipmap/icon_round", Theme = "@style/talreZa.TxMain", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize, ScreenOrientation = ScreenOrientation.SensorPortrait)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
        /// <summary>
        /// Channel id, also used as the channel's visible name in CreateNotificationChannel.
        /// </summary>
        public static string CHANNEL_ID = "talreza-notification";
        public static int NOTIFICATION_ID = 0;

        // Identifier for the permission request
        public static int REQUEST_POSTNOTIFICATIONS = 10023;
        // Permissions that need to be explicitly requested from end user.
        public static string POST_NOTIFICATIONS_PERMISSION  = Manifest.Permission.PostNotifications;
        /// <summary>
        /// Array handed to RequestPermissions; it holds the same permission as
        /// POST_NOTIFICATIONS_PERMISSION.
        /// </summary>
        private string[] requestPermission = new string[] { Manifest.Permission.PostNotifications };
        /// <summary>
        /// API level compared against SdkInt; the runtime notification permission is asked for only
        /// at or above it.
        /// </summary>
        private static int  ANDROID_BUILD_VERSION_TIRAMISU = 33;
        /// <summary>
        /// Being async void, everything after the first await runs once OnCreate has already
        /// returned, with the Forms app loaded.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // Set before base.OnCreate so the Forms activity picks up these tab bar and toolbar
            // layouts.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            Firebase.Messaging.FirebaseMessaging.Instance.DeleteToken();
            // Essentials and Forms are initialized here, ahead of LoadApplication creating App.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            SfPopupLayoutRenderer.Init();

            var metrics = Resources.DisplayMetrics;
            var width = metrics.WidthPixels;
            var height = metrics.HeightPixels;
            // Pixels divided by dots per inch on each axis give physical size, e.g. 2340 px at 400
            // dpi is 5.85 in tall and 1080 px at 400 dpi is 2.7 in wide.
            var heightInch = height / metrics.Ydpi;
            var widthInch = width / metrics.Xdpi;

            var xInch = Math.Pow(widthInch, 2);
            var yInch = Math.Pow(heightInch, 2);
            // Diagonal by Pythagoras, e.g. sqrt(2.7² + 5.85²) = sqrt(41.5125) ≈ 6.443, rounded to
            // one decimal gives 6.4.
            var sizeInInch = Math.Round(Math.Sqrt(xInch + yInch), 1, MidpointRounding.AwayFromZero);


            // Assigned before LoadApplication so the value is already in place when App is
            // constructed.
            App.ScreenSizeInInches = sizeInInch;

            LoadApplication(new App());

            // Missing Play services only skip channel creation; the permission check below runs
            // either way.
            bool isPlayServicesAvailable = await IsPlayServiceAvailable();
            if (isPlayServicesAvailable)
            {
                CreateNotificationChannel();
            }

            if ((int)Build.VERSION.SdkInt >= ANDROID_BUILD_VERSION_TIRAMISU
                    && !CheckPermissionGranted(POST_NOTIFICATIONS_PERMISSION))
            {
                // Check to see if the permission has already been granted
                // and if not let the user request it.
                RequestPostNotificationsPermission();
            }
        }

        //Get the permission request response from the user.
        // No rationale needed for this permission because it is optional.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Essentials receives the result first so its own pending permission requests can
            // complete.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only the notification request is handled; other codes end after the Essentials and
            // base calls.
            if (requestCode == REQUEST_POSTNOTIFICATIONS) {
                // An empty result means the dialog closed without an answer, so only a log line is
                // written.
                if (grantResults.Length == 0)
                {
                    Android.Util.Log.Info("error", "User interaction was cancelled.");
                    return;
                }

                // Only the first entry is read because the request carries a single permission.
                if (grantResults[0] != Android.Content.PM.Permission.Granted)
                {
                    Toast.MakeText(this, " REQUEST_P0STNOTIFICATIONS Permission Denied", ToastLength.Long).Show();
                }
            }
        }

        /// <summary>
        /// Runs when an intent reaches this already-running activity.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            if (intent.Extras != null)
            {
                string message = intent.GetStringExtra("message");
                ContentPage contentPage= null;
                // ContainsKey guards the lookup, and the as-cast skips AddMessage if the stored
                // page is not a MainTabbedPage.
                if (App.PageContents.ContainsKey("MainPage"))
                {
                    contentPage = App.PageContents["MainPage"];
                    if (contentPage!=null)
                    {
                        (contentPage as Views.MainTabbedPage)?.AddMessage("Message", message);
                    }
                }
            }
            base.OnNewIntent(intent);
        }

        /// <summary>
        /// Returns true only on Success; otherwise it logs either the resolvable error text or an
        /// unsupported-device message and returns false, without prompting the user.
        /// </summary>
        private async Task<bool> IsPlayServiceAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    await LogService.Debug(LogService.DebugTag, GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    await LogService.Debug(LogService.DebugTag, "This device is not supported");
                }
                return false;
            }
            else
                return true;
        }

        private void CreateNotificationChannel()
        {
            // Notification channels exist from API 26; below that, no channel is created.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                string description = string.Empty;
                // Creating a channel with an existing id keeps a single channel, so repeated
                // OnCreate calls do not add more.
                NotificationChannel channel = new NotificationChannel(CHANNEL_ID, CHANNEL_ID, NotificationImportance.Default)
                {
                    Description = description
                };
                NotificationManager notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }

        /// <summary>
        /// Any result other than Granted, such as Denied, returns false.
        /// </summary>
        private bool CheckPermissionGranted(string permission)
        {
            if (ContextCompat.CheckSelfPermission(this, permission) != (int)Android.Content.PM.Permission.Granted)
            {
                // Permission is not granted
                return false;
            }
            else
            {
                // Permission already granted
                return true;
            }
        }
        /// <summary>
        /// The reply comes back to OnRequestPermissionsResult under REQUEST_POSTNOTIFICATIONS;
        /// neither branch shows a rationale screen first.
        /// </summary>
        private void RequestPostNotificationsPermission()
        {
            // Should we show an explanation?
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this,
                                                                    POST_NOTIFICATIONS_PERMISSION))
            {
                ActivityCompat.RequestPermissions(this, requestPermission,
                    REQUEST_POSTNOTIFICATIONS);
            }
            else
            {
                // Request the permission. The result will be received in onRequestPermissionResult().
                ActivityCompat.RequestPermissions(this, requestPermission,
                   REQUEST_POSTNOTIFICATIONS);
            }
        }
    }
}
