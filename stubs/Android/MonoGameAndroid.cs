// Stand-in for MonoGame's Android-only members (AndroidGameActivity, Game.Activity, AndroidGameWindow, ResumeManager) on DesktopGL.
global using AndroidGameWindow = Microsoft.Xna.Framework.GameWindow;

using System;
using Android.App;
using Android.OS;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Game.Activity = this;
        }
    }

    public static class AndroidGameExtensions
    {
        static Activity activity;

        extension(Game)
        {
            /// <summary>
            /// The activity the game runs in; the game's Android context.
            /// </summary>
            public static Activity Activity
            {
                get { return activity; }
                set { activity = value; }
            }
        }

        // DesktopGL keeps its GL context for the life of the window, so there is nothing to resume.
        public static void SetResumer(this GameWindow window, IResumeManager resumer)
        {
        }
    }

    public interface IResumeManager
    {
    }

    /// <summary>
    /// On Android, shows the named texture while the GL context is rebuilt after the app resumes.
    /// </summary>
    public class ResumeManager : IResumeManager
    {
        public ResumeManager(IServiceProvider services, SpriteBatch spriteBatch, string resumeTextureName)
        {
        }
    }
}
