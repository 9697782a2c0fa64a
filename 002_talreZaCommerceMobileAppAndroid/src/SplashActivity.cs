/*
 * Launcher activity shown with the splash theme. It initializes Essentials, waits three seconds,
 * starts MainActivity and finishes itself. NoHistory and the empty back handler keep the user from
 * returning to it or leaving it with back.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content;
using talreZa.Commerce.Mobile.App;
using Syncfusion.XForms.Android.PopupLayout;
using Xamarin.Essentials;

namespace talreZa.Commerce.Mobile.App.Droid
{
    [Activity(Theme = "@style/talreZa.Splash", MainLauncher = true, NoHistory = true, ConfigurationChanges = ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.AdjustPan)]
    public class SplashActivity : Android.App.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Platform.Init(this, savedInstanceState);
            // Blocks OnCreate's thread for 3000 ms before moving on.
            System.Threading.Thread.Sleep(3000);
            StartActivity(typeof(MainActivity));
            // Removes the splash so back from MainActivity does not return here.
            Finish();
        }

        public override void OnBackPressed() { }

        /// <summary>
        /// Forwards permission results to Essentials, matching its Platform.Init call above.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
