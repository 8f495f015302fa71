/*
 * Checks that a player's profile and level statistics survive a save and reload through
 * MainMenuScreen, and that an unreadable status file falls back to the default status. Also checks
 * the score and accuracy sums of PlayerLevelStatistics. The first two tests work on a fresh
 * engine's save device and newly made GameSettings, because both are shared across the program.
 */
using System.IO;
using Arands.Core;
using Xunit;

namespace Throng.Tests
{
    public class GameStatusTests
    {
        [Fact]
        public void ProfileAndLevelStatisticsSurviveSavingAndLoadingGameStatus()
        {
            Engine engine = TestHost.NewEngine();
            // Clearing Instance and then constructing GameSettings leaves Instance on the new
            // settings, which the next line reads.
            GameSettings.Instance = null;
            new GameSettings();
            GameSettings.Instance.Status = MainMenuScreen.CreateDefaultGameStatus();
            PlayerProfile profile = GameSettings.Instance.Status.GetDefaultProfile();
            profile.Name = "Tester";
            // Two weapons and level id 3, which are read back after the reload.
            profile.CoopStats = new PlayerLevelStatistics(2, 3);
            profile.CoopStats.ComboBonus = 7;
            profile.CoopStats.Weapons[1].KillsMajor = 4;
            profile.LevelMaxRounds[2] = 9;
            GameSettings.Instance.Status.IsFirstLoad = false;

            MainMenuScreen.SaveStatus();
            Assert.True(engine.SaveDevice.FileExists(engine.GameName, "GameStatus.bin"));

            // Status is cleared so every value checked afterwards can only come from the saved
            // file.
            GameSettings.Instance.Status = null;
            MainMenuScreen.LoadUserDataOnceOff();

            PlayerProfile loaded = GameSettings.Instance.Status.GetDefaultProfile();
            Assert.Equal("Tester", loaded.Name);
            Assert.Equal(7, loaded.CoopStats.ComboBonus);
            Assert.Equal(3, loaded.CoopStats.LevelId);
            Assert.Equal(4, loaded.CoopStats.Weapons[1].KillsMajor);
            Assert.Equal(9, loaded.LevelMaxRounds[2]);
            Assert.False(GameSettings.Instance.Status.IsFirstLoad);
        }

        [Fact]
        public void BrokenStatusFileFallsBackToTheDefaultStatus()
        {
            Engine engine = TestHost.NewEngine();
            GameSettings.Instance = null;
            new GameSettings();
            // A three-byte file under the status name cannot hold a whole status.
            engine.SaveDevice.Save(engine.GameName, "GameStatus.bin", s => s.Write(new byte[] { 1, 2, 3 }, 0, 3));

            MainMenuScreen.LoadUserDataOnceOff();

            Assert.NotNull(GameSettings.Instance.Status.LevelLists[ThrongGameMode.Campaign]);
            Assert.True(GameSettings.Instance.Status.IsFirstLoad);
        }

        [Fact]
        public void TotalScoreIsKillsPlusComboBonusAndAccuracyIsHitsPerShot()
        {
            PlayerLevelStatistics stats = new PlayerLevelStatistics(1, 0);
            // With no shots fired, accuracy is 0 rather than the result of dividing by zero.
            Assert.Equal(0, stats.GetAccuracy());

            stats.AllWeapons.KillsMinor = 5;
            stats.AllWeapons.KillsMajor = 2;
            stats.ComboBonus = 10;
            stats.AllWeapons.BulletsFired = 8;
            stats.AllWeapons.Hits = 6;
            // 5 minor kills plus 2 major kills plus a combo bonus of 10 give 17. 6 hits from 8
            // shots give 75 percent.
            Assert.Equal(17, stats.GetTotalScore());
            Assert.Equal(75, stats.GetAccuracy());

            // Reset zeroes the score but keeps the single weapon entry made by the constructor.
            stats.Reset();
            Assert.Equal(0, stats.GetTotalScore());
            Assert.Single(stats.Weapons);
        }
    }
}
