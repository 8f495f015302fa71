/*
 * Checks the game's links to outside services: store purchases, ad providers, the daily message
 * and the stats service. It also checks network status, window focus and level progress across
 * starts. Counts kept by the stats client are read before and after each action, so each test
 * asserts on how far a counter moved rather than on its absolute value. Window focus is moved with
 * the xdotool command-line tool against the window titled throng-under-test.
 */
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
        /// <summary>
        /// Returns 0 when the client is not a MogadeClient or has no count for this stat, so
        /// callers can compare before and after without a check for missing values.
        /// </summary>
        static int Stat(OnlineScores.CustomStat stat)
        {
            int count = 0;
            (OnlineScores.Mogade as MogadeClient)?.StatCounts.TryGetValue((int)stat, out count);
            return count;
        }

        static void OnWindow(params string[] command)
        {
            // The search waits for the window with --sync. The given command follows it, so %1 in
            // that command names the first window found.
            Xdotool(new[] { "search", "--sync", "--name", "^throng-under-test$" }.Concat(command).ToArray());
        }

        static void Xdotool(params string[] args)
        {
            using Process p = Process.Start("xdotool", args);
            // A run of xdotool that has not exited within 30 seconds fails the test rather than
            // hanging it.
            Assert.True(p.WaitForExit(30000), "xdotool did not answer");
        }

        [Fact]
        public void FullVersionIsOfferedFromTheMenuAndPaidLevelsTheStoreDoesNotSellItAndAnOwnedPurchaseUnlocksIt()
        {
            string saves = TestHost.SaveProgress(6);
            using (GameDriver game = new GameDriver())
            {
                // Billing is set up before the menu, and each driver has its own Init and
                // OnDestroy pair.
                BillingHelper.Init(Microsoft.Xna.Framework.Game.Activity);
                game.ToMainMenu();
                game.Tap(game.MenuItem("_FullVersion").DestRect);
                Assert.IsType<FullVersionScreen>(game.Top);
                int tapped = Stat(OnlineScores.CustomStat.FullVersionTapped);
                game.Tap(game.Top.Get<Component2DText>("BtnBuy").DestRect);
                // A tap on Buy is counted in the stats even though the store does not sell the
                // item. The screen stays up and the status is not set to the full version.
                game.RunUntil(() => Stat(OnlineScores.CustomStat.FullVersionTapped) == tapped + 1);
                game.Frames(30);
                Assert.IsType<FullVersionScreen>(game.Top);
                Assert.False(GameSettings.Instance.Status.FV);

                game.Tap(game.Top.Get<Component2DText>("BtnCancel").DestRect);
                // Level 6 is a paid level, so starting it from here brings the offer back.
                game.ToLevel(6);
                game.Tap(678, 437);
                Assert.IsType<FullVersionScreen>(game.Top);
            }
            BillingHelper.OnDestroy();

            // This marks the purchase as owned for the next start only. The end of the test clears
            // it again so later tests start without it.
            BillingService.MarkOwnedForTest(BillingHelper.FULL_VERSION);
            using (GameDriver game = new GameDriver())
            {
                BillingHelper.Init(Microsoft.Xna.Framework.Game.Activity);
                game.ToMainMenu();
                Assert.False(game.MenuItem("_FullVersion").Visible);
                GameStatus saved = new GameStatus();
                // The status file written by the second start must record the full version.
                using (BinaryReader r = new BinaryReader(File.OpenRead(Path.Combine(saves, "GameStatus.bin"))))
                    saved.Read(r);
                Assert.True(saved.FV);

                int adsTried = Stat(OnlineScores.CustomStat.AdFailedBuddiz);
                game.LoadLevel(6);
                Assert.DoesNotContain("FullVersion", game.TopScreens);
                // No ad is tried before the level: the Buddiz failure count is unchanged.
                Assert.Equal(adsTried, Stat(OnlineScores.CustomStat.AdFailedBuddiz));
            }
            BillingHelper.OnDestroy();
            BillingService.MarkOwnedForTest(BillingHelper.FULL_VERSION, false);
        }

        [Fact]
        public void DailyMessageTickerScrollsTheServedMessageAndATapOpensItsTarget()
        {
            TestHost.SaveProgress(1);
            using GameDriver game = new GameDriver();
            ClickableAnimatedText message = game.ToMainMenu().Get<ClickableAnimatedText>("Message");
            Assert.Equal(Engine.Instance.Resources.GetString("DailyMessageFullVerOnSale"), message.Text);
            // The test waits until the message has scrolled left past x = 500, then taps 60 pixels
            // in from its current left edge.
            game.RunUntil(() => message.DestRect.X < 500);

            int tapped = Stat(OnlineScores.CustomStat.MessageTapped);
            game.Tap(message.DestRect.X + 60, message.DestRect.Center.Y);
            Assert.IsType<FullVersionScreen>(game.Top);
            game.RunUntil(() => Stat(OnlineScores.CustomStat.MessageTapped) == tapped + 1);
        }

        [Fact]
        public void BeforeALevelAFreePlayerIsShownEachAdProviderInTurnEndingWithTheHouseAd()
        {
            TestHost.SaveProgress(1);
            using GameDriver game = new GameDriver();
            OnlineScores.CustomStat[] tried = { OnlineScores.CustomStat.AdFailedBuddiz, OnlineScores.CustomStat.AdFailedAdmob,
                OnlineScores.CustomStat.AdFailedInneractive, OnlineScores.CustomStat.AdShownHouse };
            // Counts are taken before the level. Each of the four must go up by exactly one, in
            // the order a free player is offered them.
            int[] before = tried.Select(Stat).ToArray();
            game.ToLevel(0);
            game.Tap(678, 437);
            // The house ad is the full-version screen, shown over the loading screen.
            game.RunUntil(() => game.Top is FullVersionScreen);
            Assert.Contains("LoadingScreen", game.TopScreens);
            game.RunUntil(() => tried.Select(Stat).SequenceEqual(before.Select(n => n + 1)));
            // Revmob is neither tried nor shown.
            Assert.Equal(0, Stat(OnlineScores.CustomStat.AdFailedRevmob) + Stat(OnlineScores.CustomStat.AdShownRevmob));

            // The player looks at the ad a while, then closes it; the level loads.
            game.Frames(150);
            game.Tap(game.Top.Get<Component2DText>("BtnCancel").DestRect);
            game.RunUntil(() => game.Top is ResumeScreen);
        }

        [Fact]
        public void AServedProviderListWithAnEmptyEntryOrWithoutTheHouseAdStillEndsWithTheHouseAd()
        {
            TestHost.SaveProgress(1);
            using GameDriver game = new GameDriver();
            game.ToMainMenu();
            foreach (string served in new[] { ",Inneractive,House", "Inneractive" })
            {
                int tried = Stat(OnlineScores.CustomStat.AdFailedInneractive);
                int house = Stat(OnlineScores.CustomStat.AdShownHouse);
                // The previous ad manager is dropped so each served list starts from a new one.
                AdManager.Instance = null;
                // The first list has a leading empty entry; the second has no House entry. Both
                // must still reach the house ad after Inneractive fails.
                AdManager.Instance.SetProviders(served);
                Assert.True(AdManager.Instance.ShowFullscreenAd());
                game.RunUntil(() => game.Top is FullVersionScreen && Stat(OnlineScores.CustomStat.AdShownHouse) == house + 1);
                Assert.True(Stat(OnlineScores.CustomStat.AdFailedInneractive) > tried);
                game.Frames(30);
                game.Key("Escape");
                game.RunUntil(() => game.Top is MainMenuScreen);
            }
        }

        [Fact]
        public void StartAndAFailedSaveAreLoggedToTheStatsService()
        {
            // The status file is looked for under the Throng subfolder of the new save folder.
            string saves = Path.Combine(TestHost.NewSaveDir(), "Throng");
            // A folder takes the status file's place, so the game can neither read nor write it.
            Directory.CreateDirectory(Path.Combine(saves, "GameStatus.bin"));
            // The start count is read before the driver exists, so the start it makes is counted
            // exactly once.
            int starts = (OnlineScores.Mogade as MogadeClient)?.ApplicationStarts ?? 0;
            int free = Stat(OnlineScores.CustomStat.StartFree);
            using GameDriver game = new GameDriver();
            game.RunUntil(() => game.Top is StoryScreen);
            MogadeClient mogade = (MogadeClient)OnlineScores.Mogade;
            Assert.Equal(starts + 1, mogade.ApplicationStarts);
            game.RunUntil(() => Stat(OnlineScores.CustomStat.StartFree) == free + 1);
            Assert.Contains(mogade.Errors, e => e.Key == "SaveStatusMethod: Failed to save GameStatus.bin");
        }

        [Fact]
        public void ConnectionStatusIsCheckedAtStartAgainstTheMachinesNetwork()
        {
            TestHost.SaveProgress(1);
            ConnectionStatus.HasChecked = false;
            using GameDriver game = new GameDriver();
            game.ToMainMenu();
            Assert.True(ConnectionStatus.HasChecked);
            // The expected value is true when any network the machine reports is connected.
            bool online = new Android.Net.ConnectivityManager().GetAllNetworkInfo().Any(n => n.IsConnected);
            Assert.Equal(online, ConnectionStatus.IsConnected);
        }

        [Fact]
        public void LosingTheWindowsFocusDuringPlayPausesTheLevel()
        {
            TestHost.SaveProgress(1);
            using GameDriver game = new GameDriver();
            PlayingScreen level = game.LoadLevel(1);
            game.Tap(400, 240);
            // The test waits until round 1 has begun, so the level is in play when focus moves
            // away.
            game.RunUntil(() => level.CurrentRound >= 1);

            // This takes focus away from the game window without closing it.
            Xdotool("search", "--maxdepth", "0", "", "windowfocus", "%1");
            game.RunUntil(() => game.Top is PauseScreen);
            OnWindow("windowfocus", "%1");
            game.Frames(10);
            // Ten frames after focus returns the pause screen is still on top: regaining focus
            // does not resume the level.
            Assert.IsType<PauseScreen>(game.Top);
        }

        [Fact]
        public void AfterLoadingTheLevelWaitsOnTheResumeScreenAndBackLeavesItForLevelSelect()
        {
            TestHost.SaveProgress(1);
            using GameDriver game = new GameDriver();
            PlayingScreen level = game.LoadLevel(1);
            double time = level.TotalTimeInLevel;
            game.Frames(30);
            // An unchanged total time over 30 frames shows the level clock stands still while the
            // resume screen waits.
            Assert.Equal(time, level.TotalTimeInLevel);

            game.Key("Escape");
            game.RunUntil(() => game.Top is LevelSelectScreen);
            // Leaving removes the playing screen from the engine, not just from the top.
            Assert.Null(Engine.Instance.GameScreens.GetScreen<PlayingScreen>());
        }

        [Fact]
        public void CompletingALevelUnlocksTheNextAndKeepsItsBestRoundAcrossStarts()
        {
            TestHost.SaveProgress(1);
            int rounds;
            using (GameDriver game = new GameDriver())
            {
                PlayingScreen level = game.LoadLevel(1);
                game.Tap(400, 240);
                game.RunUntil(() => level.CurrentRound >= 1);
                // The level's last wave is beaten: the game's own end-of-level step.
                level.HandleLevelComplete();
                // The best round stored for level 1 is one more than CurrentRound at completion: a
                // CurrentRound of 1 is stored as 2.
                rounds = level.CurrentRound + 1;
                game.RunUntil(() => game.Top is LevelCompleteScreen);
                game.Frames(30);
                // The fourth item of the level-complete menu leads back to level select.
                game.Tap(((MenuScreen)game.Top).Items[3].TextObj.DestRect);
                game.RunUntil(() => game.Top is LevelSelectScreen);
            }
            using (GameDriver game = new GameDriver())
            {
                GameStatus status = GameSettings.Instance.Status;
                Assert.True(status.LevelLists[ThrongGameMode.Campaign][2].Unlocked);
                // Only the level after the completed one is unlocked: index 2 opens and index 3
                // stays locked.
                Assert.False(status.LevelLists[ThrongGameMode.Campaign][3].Unlocked);
                Assert.Equal(rounds, status.GetDefaultProfile().LevelMaxRounds[1]);
            }
        }
    }
}
