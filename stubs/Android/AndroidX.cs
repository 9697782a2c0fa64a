// Stand-in for AndroidX.Core: runtime permissions (the device grants every request).
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.Content;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        internal static HashSet<string> Granted { get; } = new HashSet<string>();

        public static int CheckSelfPermission(Context context, string permission) => (int)(Granted.Contains(permission) ? Permission.Granted : Permission.Denied);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

        /// <summary>
        /// Grants every request without asking, unlike Android, where the user sees a dialog and
        /// may deny.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                ContextCompat.Granted.UnionWith(permissions);
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray());
            });
        }
    }
}
