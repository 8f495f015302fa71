using System.Reflection;
using Arands.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace Throng.Tests
{
    /// <summary>The gameplay jobs: a level started from level select and played with touch and keys.</summary>
    public class GameplayTests
    {
        /// <summary>
        /// Starts the program, goes to level select with <paramref name="level"/> as the last-played
        /// level, taps Start and goes through loading, the ad and "tap to play" into the level.
        /// </summary>
        static GameDriver PlayLevel(int level)
        {
            GameDriver g = new GameDriver();
            g.RunUntil(() => (g.Top is MainMenuScreen || g.Top is StoryScreen) && Engine.Instance.GameScreens.GetActiveScreen<LogoScreen>() == null);
            for (int i = 0; i < 40 && !(g.Top is MainMenuScreen); i++)
            {
                if (g.Top is StoryScreen)
                    g.Tap(400, 240);
                g.Frames(30);
            }
            g.Frames(30);
            GameSettings.Instance.CurrentLevelId = level;
            TapRect(g, ((Component2DText)g.Top.Get<Component>("MenuItem0_Play")).DestRect);
            // The first time, the profile screen asks for a name over level select.
            g.RunUntil(() => GameSettings.Instance.Status.HasEnteredName && g.Top is ProfileEditScreen);
            g.Frames(30);
            TapRect(g, g.Top.Get<ClickableAnimatedText>("BtnBack").DestRect);
            g.RunUntil(() => g.Top is MainMenuScreen);
            g.Frames(30);
            TapRect(g, ((Component2DText)g.Top.Get<Component>("MenuItem0_Play")).DestRect);
            g.RunUntil(() => g.Top is LevelSelectScreen);
            g.Frames(60);
            ClickableAnimatedText start = (ClickableAnimatedText)typeof(LevelSelectScreen).GetField("btnFwd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g.Top);
            TapRect(g, start.DestRect);
            for (int i = 0; i < 300 && !Playing(g); i++)
            {
                if (g.Top is FullVersionScreen)
                    g.Key("Escape");
                else if (g.Top is ResumeScreen)
                    g.Tap(400, 240);
                g.Frames(10);
            }
            return g;
        }

        /// <summary>The level is on top, under its HUD.</summary>
        static bool Playing(GameDriver g)
        {
            return g.Top is PlayingScreen || g.Top is HudSquareOne;
        }

        static void TapRect(GameDriver g, Rectangle r)
        {
            g.Tap(r.Center.X, r.Center.Y);
        }

        static PlayingScreen Level
        {
            get { return Engine.Instance.GameScreens.GetScreen<PlayingScreen>(); }
        }

        static BallsPlayer Player
        {
            get { return (BallsPlayer)Level.Players[0]; }
        }

        static Vector2 PlayerPos
        {
            get { return Player.PhysicsObject.Elements[0].Body.Position; }
        }

        [Fact]
        public void StartingALevelFromLevelSelectGoesThroughLoadingAndTapToPlayIntoTheLevel()
        {
            TestHost.NewSaveDir();
            using (GameDriver g = PlayLevel(1))
            {
                Assert.True(Playing(g), string.Join(" > ", g.TopScreens));
                Assert.Contains("LoadingScreen", g.TopScreens);
                Assert.Contains(g.TopScreens, n => n != null && n.Contains("Resume"));
                Assert.Single(Level.Players);
                Assert.True(Player.IsAlive);
                Assert.True(GameSettings.Instance.Status.LevelLists[ThrongGameMode.Campaign][1].Played);
            }
        }

        [Fact]
        public void HoldingTheLeftHalfMovesThePlayerAndHoldingTheRightHalfShoots()
        {
            TestHost.NewSaveDir();
            using (GameDriver g = PlayLevel(1))
            {
                g.Frames(30);
                Vector2 before = PlayerPos;
                g.Hold(150, 300, 250, 300, 40);
                Assert.True(PlayerPos.X > before.X + 0.5f, "moved from " + before + " to " + PlayerPos);

                int fired = Player.Stats.AllWeapons.BulletsFired;
                g.Hold(600, 240, 700, 240, 40);
                Assert.True(Player.Stats.AllWeapons.BulletsFired > fired);
            }
        }

        [Fact]
        public void APlayerLeftAloneWithTheEnemiesDiesAndGameOverOffersItsChoices()
        {
            TestHost.NewSaveDir();
            using (GameDriver g = PlayLevel(1))
            {
                BallsPlayer player = Player;
                g.RunUntil(() => g.Top is GameOverScreen, 6000);
                Assert.False(player.IsAlive);
                Assert.Empty(Level.Players);
                Assert.Contains(player, Level.DeadPlayers);
                g.Frames(30);
                // The trial's full-version offer comes up over game over; Back closes it.
                if (g.Top is FullVersionScreen)
                    g.Key("Escape");
                g.RunUntil(() => g.Top is GameOverScreen, 120);
                g.Frames(60);
                Assert.Equal("Restart Level", g.Top.Get<Component2DText>("MenuItem1").Text);
                TapRect(g, g.Top.Get<Component2DText>("MenuItem3").DestRect);
                g.RunUntil(() => g.Top is LevelSelectScreen);
            }
        }

        [Fact]
        public void BackDuringPlayPausesAndContinueReturnsToTheLevel()
        {
            TestHost.NewSaveDir();
            using (GameDriver g = PlayLevel(1))
            {
                g.Frames(30);
                g.Key("Escape");
                g.RunUntil(() => g.Top is PauseScreen, 120);
                g.Frames(30);
                double time = Level.TotalTimeInLevel;
                g.Frames(30);
                Assert.Equal(time, Level.TotalTimeInLevel);
                TapRect(g, g.Top.Get<Component2DText>("MenuItem0").DestRect);
                g.RunUntil(() => Playing(g), 120);
                g.Frames(30);
                Assert.True(Level.TotalTimeInLevel > time);
            }
        }

        [Fact]
        public void TappingAnotherWeaponsHudIconSwitchesToIt()
        {
            TestHost.NewSaveDir();
            using (GameDriver g = PlayLevel(1))
            {
                g.Frames(60);
                System.Collections.Generic.List<Component2DSprite> icons = (System.Collections.Generic.List<Component2DSprite>)typeof(HudSquareOne)
                    .GetField("WeaponIcons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Level.Hud);
                int other = icons.FindIndex(i => i.Visible && icons.IndexOf(i) != Player.CurrentWeaponId);
                Assert.True(other > 0, "no other weapon shown");
                TapRect(g, icons[other].DestRect);
                Assert.Equal(other, Player.CurrentWeaponId);
            }
        }
    }
}
