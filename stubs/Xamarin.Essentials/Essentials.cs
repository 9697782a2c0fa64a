// Stand-in for Xamarin.Essentials: AppInfo, Connectivity, DeviceInfo, FileSystem, Launcher, MainThread, Platform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        private static readonly XNamespace _android = "http://schemas.android.com/apk/res/android";
        private static readonly Lazy<XElement> _manifest = new Lazy<XElement>(() => XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")));

        public static string PackageName => (string)_manifest.Value.Attribute("package");
        public static string VersionString => (string)_manifest.Value.Attribute(_android + "versionName");
        public static string BuildString => (string)_manifest.Value.Attribute(_android + "versionCode");
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        // The device may switch it to simulate going offline.
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public override string ToString() => Name;
    }

    public readonly record struct DeviceIdiom(string Name)
    {
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public override string ToString() => Name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        /// <summary>
        /// A fixed, settable model name, while Xamarin.Essentials reads the device's build model
        /// and offers no setter.
        /// </summary>
        public static string Model { get; set; } = "Pixel 7";

        // Like Android: a tablet when the smallest screen width is at least 600 dp.
        public static DeviceIdiom Idiom
        {
            get
            {
                var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
                return Math.Min(metrics.WidthPixels, metrics.HeightPixels) * 160 / metrics.Xdpi >= 600 ? DeviceIdiom.Tablet : DeviceIdiom.Phone;
            }
        }
    }

    public static class FileSystem
    {
        /// <summary>
        /// The path comes from TALREZA_DATA_DIR or a temp folder and can be set, while
        /// Xamarin.Essentials returns the app's private files directory and has no setter.
        /// </summary>
        private static string _appDataDirectory = Environment.GetEnvironmentVariable("TALREZA_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "talreZa.Commerce.Mobile", "files");

        public static string AppDataDirectory
        {
            get
            {
                Directory.CreateDirectory(_appDataDirectory);
                return _appDataDirectory;
            }
            set => _appDataDirectory = value;
        }
    }

    public static class Launcher
    {
        public static List<string> Opened { get; } = new List<string>();

        /// <summary>
        /// Only records the URI in Opened, while Xamarin.Essentials hands it to the system to open.
        /// </summary>
        public static Task OpenAsync(Uri uri)
        {
            lock (Opened)
            {
                Opened.Add(uri.OriginalString);
            }
            return Task.CompletedTask;
        }
    }

    public static class MainThread
    {
        public static bool IsMainThread => Forms.Device.MainThreadContext == null || SynchronizationContext.Current == Forms.Device.MainThreadContext;
    }

    public static class Platform
    {
        // Essentials keeps the activity it was started with and requests no permissions of its own here.
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
