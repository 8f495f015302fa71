// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide (not in MonoGame DesktopGL): the keyboard prompt is asked on the program's console (an empty line confirms the default text, the end of input cancels it); IsTrialMode is true unless a test sets it.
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
        /// Writes the prompt to standard output and completes later, on a thread-pool thread, with the
        /// line read from standard input: an empty line gives the default text, the end of input null.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            var completion = new TaskCompletionSource<string>(state);
            isVisible = true;
            Console.WriteLine(title);
            Console.WriteLine(description);
            Console.Write("[" + defaultText + "] ");
            Console.Out.Flush();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string line = Console.In.ReadLine();
                completion.SetResult(line == "" ? defaultText : line);
                if (callback != null)
                {
                    callback(completion.Task);
                }
                isVisible = false;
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
