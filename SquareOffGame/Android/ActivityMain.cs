/*
 * Starts the game on Android. The launcher activity is a portrait splash screen, and it
 * immediately opens the landscape game activity. The game activity registers process-wide
 * exception handlers, creates BallsGame and shows that game's view. It then starts billing, runs
 * the game and creates ads. When the activity is destroyed, each of these is undone in turn: the
 * static engine instance, the two handlers, billing and ads. Activity results go to the billing
 * helper first.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

using Throng;
using Microsoft.Xna.Framework;
using Arands.Core;
using System.Threading.Tasks;

using play.billing.v3;


namespace SquareOffGame.Android
{
    /// <summary>
    /// SingleTask keeps one instance of this activity in its task. The listed configuration changes
    /// are handled in place, so rotating the device or changing the keyboard does not recreate the
    /// activity or restart the game.
    /// </summary>
    [Activity(
        Label = "Square Off",
        Icon = "@drawable/icon",
        Theme = "@android:style/Theme.NoTitleBar",
        AlwaysRetainTaskState = true,
        LaunchMode = LaunchMode.SingleTask,
        ScreenOrientation = ScreenOrientation.Landscape,
        ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden))]
    public class ActivityMain : AndroidGameActivity, IPlayListener
    {
        BallsGame game;

        protected override void OnCreate(Bundle bundle)
        {
            // These handlers are registered before base.OnCreate and before the game is built, so
            // failures during start-up already reach them. OnDestroy removes the same two
            // handlers.
            TaskScheduler.UnobservedTaskException += new EventHandler<UnobservedTaskExceptionEventArgs>(
                TaskScheduler_UnobservedTaskException);

            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(
                CurrentDomain_UnhandledException);

            base.OnCreate(bundle);

            // forcing this seems to work better than the [Activity] attribute entry above
            RequestedOrientation = ScreenOrientation.Landscape;

            // Create our game instance and run it
            BallsGame game = new BallsGame();
            // The game publishes its Android view through its service container, and that view
            // becomes this activity's whole content.
            SetContentView((global::Android.Views.View)game.Services.GetService(typeof(global::Android.Views.View)));

            this.InitBillingService();

            game.Run();

            AdManager.Instance.CreateAds(this);
        }

        private void InitBillingService()
        {
            // This flag is set before BillingHelper.Init, so it is already in place when the
            // helper starts.
            Security.ExpectSignature = true;

            BillingHelper.Init(this);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // HandleActivityResult returns true when billing consumed the result. Only results it
            // did not claim go to the base activity.
            if (!BillingHelper.HandleActivityResult(requestCode, resultCode, data))
            {
                base.OnActivityResult(requestCode, resultCode, data);
            }
        }


        /// <summary>
        /// Play connection changes need no action here, so both listener callbacks are empty.
        /// </summary>
        void IPlayListener.Connected()
        {
        }

        void IPlayListener.Disconnected()
        {
        }

        protected override void OnDestroy()
        {
            // avoid restart - trigger to say cannot initialise engine already initialised
            Engine.Instance = null;

            // The static handlers added in OnCreate go with this activity, so a new one does not
            // add a second pair.
            TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;

            BillingHelper.OnDestroy();

            AdManager.Instance.OnDestroy();
            // The manager is shut down first and then cleared, so a later activity does not reach
            // this destroyed activity's instance.
            AdManager.Instance = null;

            base.OnDestroy();
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            string msg = string.Format("Unhandled Exception. Message: {0}, Stack: {1}",
                ex.Message, ex.StackTrace);
            // Only logs the message and stack trace under the "SquareOff" tag.
            global::Android.Util.Log.Debug("SquareOff", msg);
        }

        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marking the exception as observed stops the task scheduler from escalating an
            // exception that no code waited for.
            e.SetObserved();
        }
    }

    /// <summary>
    /// This is the launcher entry. NoHistory removes it from the back stack once it leaves the
    /// screen, so Back from the game does not return to the splash.
    /// </summary>
    [Activity(Label = "Square Off",
        Icon = "@drawable/icon",
        MainLauncher = true,
        Theme = "@style/Theme.Splash",
        ScreenOrientation = ScreenOrientation.Portrait,
        NoHistory = true)]
    public class ActivitySplash : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // for fast load we use splash screen and a seperate load screen
            base.OnCreate(bundle);
            // The splash theme stays on screen while the separate game activity starts.
            this.StartActivity(typeof(ActivityMain));
        }
    }

}
