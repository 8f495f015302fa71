using System.Diagnostics;
using System.IO;
using System.Linq;
using Arands.Core;
using Arands.GameState;
using Microsoft.Xna.Framework;
using Mogade;
using play.billing.v3;
using Xunit;

namespace Throng.Tests
{
    public class ServicesTests
    {
        /// <summary>A player's save: past the first start, named, the campaign unlocked up to the level. Returns its folder.</summary>
        static string SaveProgress(int unlockedUpTo)
        {
            Engine engine = TestHost.NewEngine();
            GameSettings.Instance = null;
            new GameSettings();
            GameStatus status = GameSettings.Instance.Status = MainMenuScreen.CreateDefaultGameStatus();
            status.IsFirstLoad = false;
            status.HasEnteredName = true;
            for (int i = 0; i <= unlockedUpTo; i++)
                status.LevelLists[ThrongGameMode.Campaign][i].Unlocked = true;
            MainMenuScreen.SaveStatus();
            return Path.Combine(System.Environment.GetEnvironmentVariable("THRONG_SAVE_DIR"), engine.GameName);
        }

        /// <summary>A new start of the program: a new process has no ad manager and no screen listening to billing yet.</summary>
        static GameDriver Start()
        {
            AdManager.Instance = null;
            BillingHelper.OnPurchaseStateChange = null;
            return new GameDriver();
        }

        static int Stat(OnlineScores.CustomStat stat)
        {
            int count = 0;
            (OnlineScores.Mogade as MogadeClient)?.StatCounts.TryGetValue((int)stat, out count);
            return count;
        }

        static MainMenuScreen ToMainMenu(GameDriver game)
        {
            game.RunUntil(() => game.Top is MainMenuScreen);
            game.Frames(90);
            return (MainMenuScreen)game.Top;
        }

        static void TapOn(GameDriver game, Component2DText text)
        {
            game.Tap(text.DestRect.Center.X, text.DestRect.Center.Y);
        }

        static Component2DText Item(MenuScreen menu, string suffix)
        {
            return menu.Items.Find(i => i.TextObj.Name.EndsWith(suffix)).TextObj;
        }

        /// <summary>Play on the main menu, then the level strip swiped right to left up to the level.</summary>
        static void ToLevel(GameDriver game, int level)
        {
            TapOn(game, Item(ToMainMenu(game), "_Play"));
            game.RunUntil(() => game.Top is LevelSelectScreen);
            game.Frames(60);
            for (int i = 0; i < level; i++)
            {
                OnWindow("mousemove", "--window", "%1", "700", "240", "mousedown", "1");
                for (int x = 650; x >= 200; x -= 50)
                {
                    game.Frames(1);
                    OnWindow("mousemove", "--window", "%1", x.ToString(), "240");
                }
                game.Frames(2);
                Xdotool("mouseup", "1");
                game.Frames(40);
            }
        }

        /// <summary>Starts the level from the main menu; a free player closes the House ad. Ends on "tap to play".</summary>
        static PlayingScreen LoadLevel(GameDriver game, int level)
        {
            ToLevel(game, level);
            game.Tap(678, 437);
            game.RunUntil(() => game.Top is FullVersionScreen || game.Top is ResumeScreen);
            if (game.Top is FullVersionScreen)
                game.Key("Escape");
            game.RunUntil(() => game.Top is ResumeScreen);
            return Engine.Instance.GameScreens.GetScreen<PlayingScreen>();
        }

        static void OnWindow(params string[] command)
        {
            Xdotool(new[] { "search", "--sync", "--name", "^throng-under-test$" }.Concat(command).ToArray());
        }

        static void Xdotool(params string[] args)
        {
            using Process p = Process.Start("xdotool", args);
            Assert.True(p.WaitForExit(30000), "xdotool did not answer");
        }

        [Fact]
        public void FullVersionIsOfferedFromTheMenuAndPaidLevelsTheStoreDoesNotSellItAndAnOwnedPurchaseUnlocksIt()
        {
            string saves = SaveProgress(6);
            using (GameDriver game = Start())
            {
                BillingHelper.Init(Microsoft.Xna.Framework.Game.Activity);
                TapOn(game, Item(ToMainMenu(game), "_FullVersion"));
                Assert.IsType<FullVersionScreen>(game.Top);
                int tapped = Stat(OnlineScores.CustomStat.FullVersionTapped);
                TapOn(game, game.Top.Get<Component2DText>("BtnBuy"));
                game.RunUntil(() => Stat(OnlineScores.CustomStat.FullVersionTapped) == tapped + 1);
                game.Frames(30);
                Assert.IsType<FullVersionScreen>(game.Top);
                Assert.False(GameSettings.Instance.Status.FV);

                TapOn(game, game.Top.Get<Component2DText>("BtnCancel"));
                ToLevel(game, 6);
                game.Tap(678, 437);
                Assert.IsType<FullVersionScreen>(game.Top);
            }
            BillingHelper.OnDestroy();

            BillingService.MarkOwnedForTest(BillingHelper.FULL_VERSION);
            using (GameDriver game = Start())
            {
                BillingHelper.Init(Microsoft.Xna.Framework.Game.Activity);
                Assert.False(Item(ToMainMenu(game), "_FullVersion").Visible);
                GameStatus saved = new GameStatus();
                using (BinaryReader r = new BinaryReader(File.OpenRead(Path.Combine(saves, "GameStatus.bin"))))
                    saved.Read(r);
                Assert.True(saved.FV);

                int adsTried = Stat(OnlineScores.CustomStat.AdFailedBuddiz);
                LoadLevel(game, 6);
                Assert.DoesNotContain("FullVersion", game.TopScreens);
                Assert.Equal(adsTried, Stat(OnlineScores.CustomStat.AdFailedBuddiz));
            }
            BillingHelper.OnDestroy();
        }

        [Fact]
        public void DailyMessageTickerScrollsTheServedMessageAndATapOpensItsTarget()
        {
            SaveProgress(1);
            using GameDriver game = Start();
            ClickableAnimatedText message = ToMainMenu(game).Get<ClickableAnimatedText>("Message");
            Assert.Equal(Engine.Instance.Resources.GetString("DailyMessageFullVerOnSale"), message.Text);
            game.RunUntil(() => message.DestRect.X < 500);

            int tapped = Stat(OnlineScores.CustomStat.MessageTapped);
            game.Tap(message.DestRect.X + 60, message.DestRect.Center.Y);
            Assert.IsType<FullVersionScreen>(game.Top);
            game.RunUntil(() => Stat(OnlineScores.CustomStat.MessageTapped) == tapped + 1);
        }

        [Fact]
        public void BeforeALevelAFreePlayerIsShownEachAdProviderInTurnEndingWithTheHouseAd()
        {
            SaveProgress(1);
            using GameDriver game = Start();
            OnlineScores.CustomStat[] tried = { OnlineScores.CustomStat.AdFailedBuddiz, OnlineScores.CustomStat.AdFailedAdmob,
                OnlineScores.CustomStat.AdFailedInneractive, OnlineScores.CustomStat.AdShownHouse };
            int[] before = tried.Select(Stat).ToArray();
            ToLevel(game, 0);
            game.Tap(678, 437);
            game.RunUntil(() => game.Top is FullVersionScreen);
            Assert.Contains("LoadingScreen", game.TopScreens);
            game.RunUntil(() => tried.Select(Stat).SequenceEqual(before.Select(n => n + 1)));
            Assert.Equal(0, Stat(OnlineScores.CustomStat.AdFailedRevmob) + Stat(OnlineScores.CustomStat.AdShownRevmob));

            // The player looks at the ad a while, then closes it; the level loads.
            game.Frames(150);
            TapOn(game, game.Top.Get<Component2DText>("BtnCancel"));
            game.RunUntil(() => game.Top is ResumeScreen);
        }

        [Fact]
        public void StartAndAFailedSaveAreLoggedToTheStatsService()
        {
            string saves = Path.Combine(TestHost.NewSaveDir(), "Throng");
            // A folder takes the status file's place, so the game can neither read nor write it.
            Directory.CreateDirectory(Path.Combine(saves, "GameStatus.bin"));
            int starts = (OnlineScores.Mogade as MogadeClient)?.ApplicationStarts ?? 0;
            int free = Stat(OnlineScores.CustomStat.StartFree);
            using GameDriver game = Start();
            game.RunUntil(() => game.Top is StoryScreen);
            MogadeClient mogade = (MogadeClient)OnlineScores.Mogade;
            Assert.Equal(starts + 1, mogade.ApplicationStarts);
            game.RunUntil(() => Stat(OnlineScores.CustomStat.StartFree) == free + 1);
            Assert.Contains(mogade.Errors, e => e.Key == "SaveStatusMethod: Failed to save GameStatus.bin");
        }

        [Fact]
        public void ConnectionStatusIsCheckedAtStartAgainstTheMachinesNetwork()
        {
            SaveProgress(1);
            ConnectionStatus.HasChecked = false;
            using GameDriver game = Start();
            ToMainMenu(game);
            Assert.True(ConnectionStatus.HasChecked);
            bool online = new Android.Net.ConnectivityManager().GetAllNetworkInfo().Any(n => n.IsConnected);
            Assert.Equal(online, ConnectionStatus.IsConnected);
        }

        [Fact]
        public void LosingTheWindowsFocusDuringPlayPausesTheLevel()
        {
            SaveProgress(1);
            using GameDriver game = Start();
            PlayingScreen level = LoadLevel(game, 1);
            game.Tap(400, 240);
            game.RunUntil(() => level.CurrentRound >= 1);

            Xdotool("search", "--maxdepth", "0", "", "windowfocus", "%1");
            game.RunUntil(() => game.Top is PauseScreen);
            OnWindow("windowfocus", "%1");
            game.Frames(10);
            Assert.IsType<PauseScreen>(game.Top);
        }

        [Fact]
        public void AfterLoadingTheLevelWaitsOnTheResumeScreenAndBackLeavesItForLevelSelect()
        {
            SaveProgress(1);
            using GameDriver game = Start();
            PlayingScreen level = LoadLevel(game, 1);
            double time = level.TotalTimeInLevel;
            game.Frames(30);
            Assert.Equal(time, level.TotalTimeInLevel);

            game.Key("Escape");
            game.RunUntil(() => game.Top is LevelSelectScreen);
            Assert.Null(Engine.Instance.GameScreens.GetScreen<PlayingScreen>());
        }

        [Fact]
        public void CompletingALevelUnlocksTheNextAndKeepsItsBestRoundAcrossStarts()
        {
            SaveProgress(1);
            int rounds;
            using (GameDriver game = Start())
            {
                PlayingScreen level = LoadLevel(game, 1);
                game.Tap(400, 240);
                game.RunUntil(() => level.CurrentRound >= 1);
                // The level's last wave is beaten: the game's own end-of-level step.
                level.HandleLevelComplete();
                rounds = level.CurrentRound + 1;
                game.RunUntil(() => game.Top is LevelCompleteScreen);
                game.Frames(30);
                TapOn(game, ((MenuScreen)game.Top).Items[3].TextObj);
                game.RunUntil(() => game.Top is LevelSelectScreen);
            }
            using (GameDriver game = Start())
            {
                GameStatus status = GameSettings.Instance.Status;
                Assert.True(status.LevelLists[ThrongGameMode.Campaign][2].Unlocked);
                Assert.False(status.LevelLists[ThrongGameMode.Campaign][3].Unlocked);
                Assert.Equal(rounds, status.GetDefaultProfile().LevelMaxRounds[1]);
            }
        }
    }
}
