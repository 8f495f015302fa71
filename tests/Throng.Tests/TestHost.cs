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
    }
}
