using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Arands.Core;
using Arands.GameState;
using Microsoft.Xna.Framework;
using Xunit;

namespace Throng.Tests
{
    /// <summary>
    /// Builds the game as ActivityMain does (the activity becomes Game.Activity, then BallsGame) and
    /// runs it frame by frame as Game.Run would: the window's events, a frame, then the GL work that
    /// other threads queued. Input comes as a
    /// player gives it, through xdotool on the game's window (the mouse is the touch screen).
    /// </summary>
    sealed class GameDriver : IDisposable
    {
        const string Title = "throng-under-test";

        [DllImport("libSDL2-2.0.so.0")]
        static extern void SDL_ShowWindow(IntPtr window);

        public readonly BallsGame Game;
        /// <summary>The names of the screens that were on top, in the order they came up.</summary>
        public readonly List<string> TopScreens = new List<string>();
        readonly object platform;
        readonly MethodInfo pumpEvents;
        // Runs the GL work that other threads (the initial load) hand to the game's thread.
        static readonly MethodInfo runQueuedWork = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
            .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

        public GameDriver()
        {
            // A new process of the program starts with neither.
            Engine.Instance = null;
            GameSettings.Instance = null;
            AdManager.Instance = null;
            BillingHelper.OnPurchaseStateChange = null;
            Microsoft.Xna.Framework.Game.Activity = new Android.App.Activity();
            Game = new BallsGame();
            Game.Window.Title = Title;
            platform = typeof(Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game);
            pumpEvents = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.Instance | BindingFlags.NonPublic);
            Game.RunOneFrame();
            SDL_ShowWindow(Game.Window.Handle);
        }

        public GameScreen Top { get { return Engine.Instance.GameScreens.PeekState(); } }

        public void Frame()
        {
            pumpEvents.Invoke(platform, null);
            Game.RunOneFrame();
            runQueuedWork.Invoke(null, null);
            string name = Top == null ? null : Top.Name;
            if (TopScreens.Count == 0 || TopScreens[TopScreens.Count - 1] != name)
                TopScreens.Add(name);
            Thread.Sleep(2);
        }

        public void RunUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                Frame();
            Assert.True(done(), "never came: " + string.Join(" > ", TopScreens));
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        /// <summary>Runs the start to the main menu, tapping through the first-start story if it comes.</summary>
        public MainMenuScreen ToMainMenu()
        {
            RunUntil(() => (Top is MainMenuScreen || Top is StoryScreen) && Engine.Instance.GameScreens.GetActiveScreen<LogoScreen>() == null);
            for (int i = 0; i < 40 && !(Top is MainMenuScreen); i++)
            {
                if (Top is StoryScreen)
                    Tap(400, 240);
                Frames(30);
            }
            Frames(60);
            Assert.IsType<MainMenuScreen>(Top);
            return (MainMenuScreen)Top;
        }

        /// <summary>The main menu item whose name ends in <paramref name="suffix"/>.</summary>
        public Component2DText MenuItem(string suffix)
        {
            return ((MenuScreen)Top).Items.Find(i => i.TextObj.Name.EndsWith(suffix)).TextObj;
        }

        /// <summary>
        /// Play on a first start: the profile screen asks for a name over level select, and Done
        /// leaves it for level select.
        /// </summary>
        public LevelSelectScreen ToLevelSelectOnFirstStart()
        {
            ToMainMenu();
            // The player confirms the name it offers with an empty line.
            Console.SetIn(new StringReader("\n"));
            Tap(MenuItem("_Play").DestRect);
            RunUntil(() => GameSettings.Instance.Status.HasEnteredName && Top is ProfileEditScreen);
            Frames(30);
            Tap(Top.Get<ClickableAnimatedText>("BtnBack").DestRect);
            RunUntil(() => Top is LevelSelectScreen);
            Frames(60);
            return (LevelSelectScreen)Top;
        }

        /// <summary>Play on the main menu, then the level strip swiped right to left up to the level.</summary>
        public void ToLevel(int level)
        {
            ToMainMenu();
            Tap(MenuItem("_Play").DestRect);
            RunUntil(() => Top is LevelSelectScreen);
            Frames(60);
            SwipeLevels(level);
        }

        /// <summary>The level strip swiped right to left, one level a swipe.</summary>
        public void SwipeLevels(int count)
        {
            for (int i = 0; i < count; i++)
            {
                MouseDown(700, 240);
                for (int x = 650; x >= 200; x -= 50)
                {
                    Frames(1);
                    MouseMove(x, 240);
                }
                Frames(2);
                MouseUp();
                Frames(40);
            }
        }

        /// <summary>Starts the level from the main menu; a free player closes the House ad. Ends on "tap to play".</summary>
        public PlayingScreen LoadLevel(int level)
        {
            ToLevel(level);
            Tap(678, 437);
            RunUntil(() => Top is FullVersionScreen || Top is ResumeScreen);
            if (Top is FullVersionScreen)
                Key("Escape");
            RunUntil(() => Top is ResumeScreen);
            return Engine.Instance.GameScreens.GetScreen<PlayingScreen>();
        }

        /// <summary>As a level loads: closes the House ad if it comes and taps "tap to play", until the level is on top.</summary>
        public void IntoLevel()
        {
            for (int i = 0; i < 300 && !(Top is PlayingScreen || Top is HudSquareOne); i++)
            {
                if (Top is FullVersionScreen)
                    Key("Escape");
                else if (Top is ResumeScreen)
                    Tap(400, 240);
                Frames(10);
            }
        }

        public void Tap(Rectangle r)
        {
            Tap(r.Center.X, r.Center.Y);
        }

        /// <summary>A finger down on the window at (x, y) pixels, held for a few frames, then up.</summary>
        public void Tap(int x, int y)
        {
            Xdotool("mousemove --window %1 " + x + " " + y + " mousedown 1");
            Frames(6);
            Xdotool("mouseup 1");
            Frames(3);
        }

        /// <summary>A finger down at (x0, y0), dragged to (x1, y1) and held there for some frames, then up.</summary>
        public void Hold(int x0, int y0, int x1, int y1, int frames)
        {
            MouseDown(x0, y0);
            Frames(3);
            MouseMove(x1, y1);
            Frames(frames);
            MouseUp();
            Frames(3);
        }

        public void MouseDown(int x, int y)
        {
            Xdotool("mousemove --window %1 " + x + " " + y + " mousedown 1");
        }

        public void MouseMove(int x, int y)
        {
            Xdotool("mousemove --window %1 " + x + " " + y);
        }

        public void MouseUp()
        {
            Xdotool("mouseup 1");
        }

        public void Key(string key)
        {
            Xdotool("keydown " + key);
            Frames(4);
            Xdotool("keyup " + key);
            Frames(3);
        }

        static void Xdotool(string args)
        {
            string all = "search --sync --name ^" + Title + "$ " + args;
            using Process p = Process.Start(new ProcessStartInfo("xdotool", all.Split(' ')));
            Assert.True(p.WaitForExit(30000), "xdotool did not answer");
            Assert.Equal(0, p.ExitCode);
        }

        public void Dispose()
        {
            Game.Dispose();
            Engine.Instance = null;
        }
    }
}
