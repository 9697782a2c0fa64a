// Stand-in for Xamarin.Android: Android.Content (Context, Intent, PM, Res) and Android.Util.
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;

        /// <summary>
        /// Only the notification service is known; any other name gives null, while Android returns
        /// many system services.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? NotificationManager.Instance : null;
    }

    public class Intent
    {
        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            (Extras ??= new Bundle()).Strings[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Extras?.Strings.GetValueOrDefault(name);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048
    }

    public enum ScreenOrientation
    {
        Landscape = 0,
        Portrait = 1,
        SensorPortrait = 7
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        /// <summary>
        /// These are fixed defaults, not the device's real metrics as on Android.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2400;
        public float Xdpi { get; set; } = 420;
        public float Ydpi { get; set; } = 420;
    }

    public static class Log
    {
        public static void Info(string tag, string message) => Console.WriteLine($"I/{tag}: {message}");

        public static void Debug(string tag, string message) => Console.WriteLine($"D/{tag}: {message}");
    }
}
