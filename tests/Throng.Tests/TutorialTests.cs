using System.Collections.Generic;
using System.Reflection;
using Arands.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace Throng.Tests
{
    /// <summary>The tutorial: level 0 of the campaign, reached from level select and played step by step.</summary>
    public class TutorialTests
    {
        static BallsPlayer Player
        {
            get { return (BallsPlayer)Engine.Instance.GameScreens.GetScreen<PlayingScreen>().Players[0]; }
        }

        // The tutorial steps in the order they were shown. Only the first goes on top of the stack:
        // the next ones are activated one below the old step, so once it is gone they stand above the HUD.
        static readonly List<string> steps = new List<string>();

        /// <summary>Whether the step shown (the highest active tutorial screen) is <paramref name="name"/>; notes each new step.</summary>
        static bool StepIs(GameDriver g, string name)
        {
            TuteScreen tute = Engine.Instance.GameScreens.GetActiveScreen<TuteScreen>();
            string shown = tute == null ? null : tute.Name;
            if (shown != null && (steps.Count == 0 || steps[steps.Count - 1] != shown))
                steps.Add(shown);
            return shown == name;
        }

        /// <summary>Holds a finger at (x0, y0) dragged to (x1, y1) until the step is gone or the frames run out.</summary>
        static void HoldWhile(GameDriver g, string step, int x0, int y0, int x1, int y1, int frames)
        {
            g.MouseDown(x0, y0);
            g.Frames(3);
            g.MouseMove(x1, y1);
            for (int i = 0; i < frames && StepIs(g, step); i++)
                g.Frame();
            g.MouseUp();
            g.Frames(3);
        }

        [Fact]
        public void TheTutorialWalksThroughItsFiveStepsAsThePlayerDoesEach()
        {
            TestHost.NewSaveDir();
            steps.Clear();
            using (GameDriver g = new GameDriver())
            {
                // To level select as a player gets there on a first start: menu, profile name, back, Play.
                g.ToLevelSelectOnFirstStart();

                // A new player's campaign starts on the tutorial entry; Start goes to loading and tap to play.
                Assert.Equal(0, GameSettings.Instance.CurrentLevelId);
                ClickableAnimatedText start = (ClickableAnimatedText)typeof(LevelSelectScreen).GetField("btnFwd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g.Top);
                g.Tap(start.DestRect);
                for (int i = 0; i < 300 && !StepIs(g, "Tute1"); i++)
                {
                    if (g.Top is FullVersionScreen)
                        g.Key("Escape");
                    else if (g.Top is ResumeScreen)
                        g.Tap(400, 240);
                    g.Frames(10);
                }
                Assert.True(StepIs(g, "Tute1"), string.Join(" > ", g.TopScreens));
                Assert.Contains("LoadingScreen", g.TopScreens);
                Assert.Contains(g.TopScreens, n => n != null && n.Contains("Resume"));
                g.Frames(45);

                // Move: the left half moves the player, right and left in turn so no wall stops it.
                for (int i = 0; i < 20 && StepIs(g, "Tute1"); i++)
                {
                    int dx = i % 2 == 0 ? 100 : -100;
                    HoldWhile(g, "Tute1", 200, 300, 200 + dx, 300, 60);
                }
                g.RunUntil(() => StepIs(g, "Tute2"), 300);
                g.Frames(45);

                // Shoot: the right half aims and fires.
                for (int i = 0; i < 20 && StepIs(g, "Tute2"); i++)
                    HoldWhile(g, "Tute2", 600, 240, 700, 240, 60);
                g.RunUntil(() => StepIs(g, "Tute3"), 300);
                g.Frames(60);

                // Switch to bomb: tap the bomb's HUD icon.
                HudSquareOne hud = Engine.Instance.GameScreens.GetScreen<HudSquareOne>();
                List<Component2DSprite> icons = (List<Component2DSprite>)typeof(HudSquareOne)
                    .GetField("WeaponIcons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(hud);
                int bomb = Player.Weapons.FindIndex(w => w is BombWeapon);
                Assert.True(bomb >= 0, "the player has no bomb");
                g.Tap(icons[bomb].DestRect);
                g.RunUntil(() => StepIs(g, "Tute4"), 300);
                Assert.IsType<BombWeapon>(Player.CurrentWeapon);
                g.Frames(45);

                // Shoot bomb: throw bombs with the right half.
                for (int i = 0; i < 20 && StepIs(g, "Tute4"); i++)
                    HoldWhile(g, "Tute4", 600, 240, 700, 200, 40);
                g.RunUntil(() => StepIs(g, "Tute5"), 300);

                // The end: after its message the tutorial fades to level select with help over it, the next level chosen.
                g.RunUntil(() => { StepIs(g, ""); return g.Top is HelpScreenWp7; }, 1500);
                g.Frames(60);
                Assert.IsType<HelpScreenWp7>(g.Top);
                g.Key("Escape");
                g.RunUntil(() => g.Top is LevelSelectScreen, 300);
                Assert.Null(Engine.Instance.GameScreens.GetActiveScreen<PlayingScreen>());
                Assert.Null(Engine.Instance.GameScreens.GetActiveScreen<TuteScreen>());
                Assert.Equal(1, GameSettings.Instance.CurrentLevelId);
                Assert.Contains("Tute1", g.TopScreens);

                Assert.Equal(new[] { "Tute1", "Tute2", "Tute3", "Tute4", "Tute5" }, steps);
            }
        }
    }
}
