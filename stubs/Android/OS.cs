// Stand-in for Xamarin.Android: Android.OS, Android.Runtime, Android.Views, Android.Widget and Manifest.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        internal Dictionary<string, string> Strings { get; } = new Dictionary<string, string>();
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports API 33, unlike Android, which reports the version the device runs.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        // Resource ids are final at compile time here: nothing to update.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Views
{
    public enum SoftInput
    {
        AdjustPan = 32
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast
    {
        public static List<string> Shown { get; } = new List<string>();

        private readonly string _text;

        private Toast(string text) => _text = text;

        /// <summary>
        /// Duration is ignored, and Show prints and records the text instead of displaying it.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            Console.WriteLine("Toast: " + _text);
            lock (Shown)
            {
                Shown.Add(_text);
            }
        }
    }
}
