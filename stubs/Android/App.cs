// Stand-in for Xamarin.Android: Android.App (Activity, its attribute, notification channels).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    public class Activity : Context
    {
        public static Activity Current { get; private set; }

        // Raised when an activity asks for another one; the host starts it.
        public static event Action<Type, Intent> StartRequested;

        public static event Action<Activity> Finished;

        public Intent Intent { get; private set; }

        public bool IsFinishing { get; private set; }

        public ScreenOrientation RequestedOrientation { get; set; }

        /// <summary>
        /// Runs only OnCreate, always with a null bundle; Android goes on to OnStart and OnResume,
        /// which this stub never calls.
        /// </summary>
        public static Activity Launch(Type type, Intent intent = null)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent ?? new Intent();
            Current = activity;
            activity.OnCreate(null);
            return activity;
        }

        public void DeliverNewIntent(Intent intent) => OnNewIntent(intent);

        public void PressBack() => OnBackPressed();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void StartActivity(Type type) => StartRequested?.Invoke(type, new Intent());

        public void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            if (Current == this)
            {
                Current = null;
            }
            Finished?.Invoke(this);
        }
    }

    /// <summary>
    /// Only Default is defined, with Android's value 3.
    /// </summary>
    public enum NotificationImportance
    {
        Default = 3
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager
    {
        internal static NotificationManager Instance { get; } = new NotificationManager();

        public List<NotificationChannel> NotificationChannels { get; } = new List<NotificationChannel>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            NotificationChannels.RemoveAll(c => c.Id == channel.Id);
            NotificationChannels.Add(channel);
        }
    }
}
