// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide (not in MonoGame DesktopGL): the keyboard prompt is confirmed with its default text; IsTrialMode is true unless a test sets it.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static volatile bool isVisible;

        /// <summary>
        /// True (a trial) by default. The setter is the test hook: a test may set it to false to
        /// run as the full version.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>
        /// True from BeginShowKeyboardInput until its callback runs.
        /// </summary>
        public static bool IsVisible
        {
            get { return isVisible; }
        }

        /// <summary>
        /// Completes later, on a thread-pool thread, as a player who confirms the default text.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            var completion = new TaskCompletionSource<string>(state);
            isVisible = true;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                completion.SetResult(defaultText);
                isVisible = false;
                if (callback != null)
                {
                    callback(completion.Task);
                }
            });
            return completion.Task;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }

        /// <summary>
        /// No message box is ever shown, so there is no choice (null, as for a cancelled box).
        /// </summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return null;
        }
    }
}
