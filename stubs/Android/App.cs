// Stand-in for Android's Android.App (activities) and the host that starts them: Main plays the Android launcher.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public ScreenOrientation RequestedOrientation { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        internal void Create(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        internal void Destroy()
        {
            OnDestroy();
        }

        // The game draws in its own window on desktop, so there is no view to place.
        public void SetContentView(View view)
        {
        }

        public void StartActivity(Type type)
        {
            Host.Start(type);
        }

        // No other activity on this host answers an intent, so no result ever comes back.
        public void StartActivityForResult(Intent intent, int requestCode)
        {
        }

        // The caller is already on the one thread the program has for its activities.
        public void RunOnUiThread(Action action)
        {
            action();
        }
    }

    /// <summary>
    /// Starts the program as Android would: creates the launcher activity and calls its OnCreate.
    /// Activities started from there are created in turn; once the launcher's OnCreate has
    /// returned (the game has exited), every started activity is destroyed, the newest first.
    /// </summary>
    public static class Host
    {
        static readonly List<Activity> started = new List<Activity>();

        public static void Main()
        {
            Type launcher = Assembly.GetEntryAssembly().GetTypes().First(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttribute<ActivityAttribute>() != null && t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
            Start(launcher);
            for (int i = started.Count - 1; i >= 0; i--)
                started[i].Destroy();
        }

        internal static void Start(Type type)
        {
            Activity activity = (Activity)Activator.CreateInstance(type);
            started.Add(activity);
            activity.Create(null);
        }
    }
}
