using System;
using System.IO;
using Arands.Core;
using EasyStorage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Throng.Tests
{
    /// <summary>
    /// Gives each test a fresh engine and an empty save folder, as a first start of the program has.
    /// </summary>
    static class TestHost
    {
        public static string NewSaveDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "throng-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("THRONG_SAVE_DIR", dir);
            return dir;
        }

        public static Engine NewEngine()
        {
            NewSaveDir();
            Engine.Instance = null;
            Engine engine = new Engine();
            engine.SaveDevice = new IsolatedStorageSaveDevice();
            return engine;
        }

        /// <summary>A player's save: past the first start, named, the campaign unlocked up to the level. Returns its folder.</summary>
        public static string SaveProgress(int unlockedUpTo)
        {
            Engine engine = NewEngine();
            GameSettings.Instance = null;
            new GameSettings();
            GameStatus status = GameSettings.Instance.Status = MainMenuScreen.CreateDefaultGameStatus();
            status.IsFirstLoad = false;
            status.HasEnteredName = true;
            for (int i = 0; i <= unlockedUpTo; i++)
                status.LevelLists[ThrongGameMode.Campaign][i].Unlocked = true;
            MainMenuScreen.SaveStatus();
            return Path.Combine(Environment.GetEnvironmentVariable("THRONG_SAVE_DIR"), engine.GameName);
        }
    }
}
