/*
 * End-to-end checks of the main-menu jobs, driven the way a player would drive them. Each test
 * builds a GameDriver on a fresh save folder and taps screen components by name. It waits on
 * conditions or frame counts between steps and then asserts on component texts or on the saved
 * state. Several tests close one driver and start another, so what they assert comes from the
 * files the first run wrote. The helpers below share one pattern: tap a named component, wait for
 * the expected screen type, let it run some frames, then read it.
 */
using System;
using System.IO;
using Arands.Core;
using Arands.GameState;
using Highscores;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Throng.Tests
{
    /// <summary>The jobs a player reaches from the main menu, tapped as a player would.</summary>
    public class MenuTests
    {
        /// <summary>Starts the program and taps through the first-start story to the main menu.</summary>
        static GameDriver ToMainMenu()
        {
            // Each test calls this after choosing its save folder, so the start reads whatever
            // that folder holds.
            GameDriver g = new GameDriver();
            g.ToMainMenu();
            return g;
        }

        /// <summary>Taps a component of the top screen, halfway down and at a fraction across.</summary>
        static void Tap(GameDriver g, string name, float across = 0.5f)
        {
            Component c = g.Top.Get<Component>(name);
            // Only text and sprite components are handled; any other component type would fail
            // this cast.
            Rectangle r = c is Component2DText ? ((Component2DText)c).DestRect : ((Component2DSprite)c).DestRect;
            // The x position is the left edge plus a fraction of the width. On a 220-pixel-wide
            // bar, across 5.5/11 taps at X + 110, the middle of the sixth of eleven equal parts.
            // The y position is always the vertical centre.
            g.Tap(r.X + (int)(r.Width * across), r.Center.Y);
        }

        /// <summary>
        /// Taps a menu item, waits until a screen of type T is on top, and returns it. The 30 extra
        /// frames pass before the caller reads or taps anything on that screen.
        /// </summary>
        static T Open<T>(GameDriver g, string item) where T : GameScreen
        {
            Tap(g, item);
            g.RunUntil(() => g.Top is T);
            // Without these frames the caller would start tapping the new screen as soon as it
            // reaches the top.
            g.Frames(30);
            return (T)g.Top;
        }

        /// <summary>
        /// Throws if the top screen has no text component of that name.
        /// </summary>
        static string Text(GameDriver g, string name)
        {
            return g.Top.Get<Component2DText>(name).Text;
        }

        [Fact]
        public void OptionsAreSavedOnLeavingAndInForceOnTheNextStart()
        {
            // The save folder is kept so the options file can be read after the first driver is
            // disposed.
            string saves = TestHost.NewSaveDir();
            using (GameDriver g = ToMainMenu())
            {
                // The screen is kept so the test can wait for it to deactivate after Back. Its own
                // deactivation, not a new top screen, marks the point at which leaving is
                // complete.
                GameScreen options = Open<GameOptionsScreen>(g, "MenuItem1_Options");
                // The middle of the sixth of eleven parts picks value 5, which the saved file
                // shows as MusicLevel 5.
                Tap(g, "MenuItem0_Option", 5.5f / 11);
                // The middle of the fourth part picks 3, saved as SfxLevel 3.
                Tap(g, "MenuItem1_Option", 3.5f / 11);
                Tap(g, "MenuItem2_Option");
                Tap(g, "MenuItem3_Option");
                Tap(g, "MenuItem4_Option");
                Tap(g, "MenuItem5_Option");
                // The second tap moves this option on once more; the assertion below shows it ends
                // on Fixed.
                Tap(g, "MenuItem5_Option");
                Assert.Equal("[[[[[]]]]]", Text(g, "MenuItem0_Option"));
                Assert.Equal("Floating", Text(g, "MenuItem4_Option"));
                Assert.Equal("Fixed", Text(g, "MenuItem5_Option"));
                Tap(g, "BackButton");
                g.RunUntil(() => !options.IsActivated);
            }
            // The file is read only after the driver is disposed, so it shows what leaving the
            // options screen wrote.
            string saved = File.ReadAllText(Path.Combine(saves, "Throng", "GameOptions.xml"));
            Assert.Contains("<MusicLevel>5</MusicLevel>", saved);
            Assert.Contains("<SfxLevel>3</SfxLevel>", saved);

            // A second start reads the saved options and applies them before the menu shows.
            using (GameDriver g = ToMainMenu())
            {
                GameOptions o = GameSettings.Instance.Options;
                Assert.True(o.Auto_Change_Weapon);
                Assert.False(Input.VibrationEnabled);
                // The saved SFX level of 3 comes back as a master volume of 3/10 = 0.3, compared
                // to three decimals.
                Assert.Equal(0.3f, SoundEffect.MasterVolume, 3);
                Assert.Equal(TouchStickStyle.Floating, TouchTwinStick.LeftStickStyle);
                Assert.Equal(TouchStickStyle.Fixed, TouchTwinStick.RightStickStyle);
            }
        }

        [Fact]
        public void ProfileNameFromTheKeyboardPromptAndColourFromTheSliderAreSavedInTheStatus()
        {
            TestHost.NewSaveDir();
            string name;
            Color colour;
            using (GameDriver g = ToMainMenu())
            {
                // The name before the edit must differ from Ann, or the final check would pass
                // without anything being saved.
                name = ProfileEditScreen.GetPlayerName();
                Assert.NotEqual("Ann", name);
                // The prompt opens by itself until a name is entered; the player types Ann, then
                // confirms it as it stands on the second prompt.
                Console.SetIn(new StringReader("Ann\n\n"));
                Open<ProfileEditScreen>(g, "MenuItem3_Profile");
                g.RunUntil(() => GameSettings.Instance.Status.HasEnteredName);
                Assert.Equal("Ann", Text(g, "UserName"));
                // One tap on the slider changes the default profile's colour away from Lime. The
                // overlay sprite's tint must follow it at once.
                Tap(g, "ColourPicker");
                colour = GameSettings.Instance.Status.GetDefaultProfile().Colour;
                Assert.NotEqual(Color.Lime, colour);
                Assert.Equal(colour, g.Top.Get<Component2DSprite>("AvengerOverlay").Tint);
                // Entering the name again saves the status with the new colour, once the prompt's
                // answer has come back.
                Tap(g, "UserName");
                g.RunUntil(() => !Microsoft.Xna.Framework.GamerServices.Guide.IsVisible);
                Tap(g, "BtnBack");
                // The menu must be on top again before the driver is disposed, so leaving the
                // profile screen is complete.
                g.RunUntil(() => g.Top is MainMenuScreen);
            }
            using (GameDriver g = ToMainMenu())
            {
                // Both values come from the status as a new start loads it.
                Assert.Equal("Ann", ProfileEditScreen.GetPlayerName());
                Assert.Equal(colour, GameSettings.Instance.Status.GetDefaultProfile().Colour);
            }
        }

        [Fact]
        public void ScoresGoToTheLocalTableAndTheOnlineBoardAndTheArrowsPickLevelScopeAndPage()
        {
            string saves = TestHost.NewSaveDir();
            // A random six-character part keeps this run's names apart from other runs' entries on
            // the shared online board. The trailing dash keeps the index readable, as in
            // P1a2b3c-11.
            string name = "P" + Guid.NewGuid().ToString("N").Substring(0, 6) + "-";
            // Scores entered on level 7 as the level's game over enters them: eleven in one run,
            // one more in the next, just before the player looks at the tables.
            Action<int> enter = i =>
            {
                Engine.Instance.GameScreens.GetScreen<HighscoreScreen>().SetNewScore(name + i, 7, 1, 2, 100 * i);
                // The loop runs outside the driver's frames, so the global component is updated by
                // hand after each entry.
                HighscoreComponent.Global.Update(new GameTime());
            };
            using (GameDriver g = ToMainMenu())
            {
                // Eleven scores, 100 to 1100, are written in the first run. The local score file
                // must exist once it ends.
                for (int i = 1; i <= 11; i++)
                    enter(i);
            }
            Assert.True(File.Exists(Path.Combine(saves, "Throng", "local_scores.dat")));

            using (GameDriver g = ToMainMenu())
            {
                // A score of 0 makes twelve entries in all, which needs two pages of ten rows.
                enter(0);
                Open<MainMenuExtrasScreen>(g, "MenuItem2_Extras");
                Open<HighscoreScreen>(g, "MenuItem0");
                // A table has shown the expected row once row 0 is visible and holds the given
                // name. Online results may arrive some frames late, so the test waits rather than
                // reading at once.
                Func<string, Func<bool>> shows = n => () => g.Top.Get<Component2DText>("Name0").Visible && Text(g, "Name0") == n;
                // The scores only exist on level 7, so the wait below succeeds only once this
                // arrow has brought the table there.
                Tap(g, "btnLevelLeft");
                g.RunUntil(shows(name + 11));
                // Top row: 1100 = 100 × 11 on round 2. Twelve entries at ten per page give page
                // 1/2.
                Assert.Equal(new[] { "All Time", "1/2", "1100", "2" }, new[] { Text(g, "OptionScope"), Text(g, "OptionPage"), Text(g, "Score0"), Text(g, "Round0") });
                Tap(g, "btnPageRight");
                g.RunUntil(shows(name + 1));
                Assert.Equal(name + 0, Text(g, "Name1"));
                // The second page starts at rank 11 with name+1 and then shows name+0 as rank 12.
                Assert.Equal("12.", Text(g, "Rank1"));
                Tap(g, "btnScopeRight");
                Assert.Equal("This Device", Text(g, "OptionScope"));
                Assert.Equal(name + 11, Text(g, "Name0"));
                // The local table shows the ten best, from 1100 down to name+2 at 200, without
                // paging.
                Assert.Equal(name + 2, Text(g, "Name9"));
                Tap(g, "btnScopeRight");
                Assert.Equal("Today", Text(g, "OptionScope"));
                g.RunUntil(shows(name + 11));
            }
        }

        [Fact]
        public void OnAFirstStartPlayAsksForTheNameThenLevelSelectsBackReturnsToTheMenu()
        {
            TestHost.NewSaveDir();
            using (GameDriver g = new GameDriver())
            {
                LevelSelectScreen select = g.ToLevelSelectOnFirstStart();
                // The back button is read from a private field through reflection rather than
                // looked up by name.
                ClickableAnimatedText back = (ClickableAnimatedText)typeof(LevelSelectScreen)
                    .GetField("btnBack", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(select);
                g.Tap(back.DestRect);
                // The 120 limits how long the driver waits for the menu to return.
                g.RunUntil(() => g.Top is MainMenuScreen, 120);
                g.Frames(30);
                // The level select screen must also have deactivated, not just been covered by the
                // menu.
                Assert.False(select.IsActivated);
            }
        }

        /// <summary>A scores server that takes every request and never answers.</summary>
        public class SilentScores : System.Reflection.DispatchProxy
        {
            /// <summary>
            /// Every call to the proxy returns at once, with an empty string for string results and
            /// null for anything else. The board therefore never gets a score list from it.
            /// </summary>
            protected override object Invoke(System.Reflection.MethodInfo targetMethod, object[] args)
            {
                return targetMethod.ReturnType == typeof(string) ? "" : null;
            }
        }

        [Fact]
        public void AnOnlineTableThatGetsNoAnswerFallsBackToTheLocalTable()
        {
            TestHost.NewSaveDir();
            using (GameDriver g = ToMainMenu())
            {
                // The static client field is replaced before the score screen opens, so its online
                // request goes to the silent proxy.
                typeof(OnlineScores).GetField("mogadeLeaderboards", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(null, System.Reflection.DispatchProxy.Create<IMogadeClient, SilentScores>());
                Open<MainMenuExtrasScreen>(g, "MenuItem2_Extras");
                Open<HighscoreScreen>(g, "MenuItem0");
                // The loading text shows while the online answer is awaited.
                Assert.True(g.Top.Get<Component2DText>("LoadingText").Visible);
                // The waits runs for up to 1200 frames. Having no answer must end with the table
                // switched to the local scope and the loading text hidden.
                g.RunUntil(() => Text(g, "OptionScope") == "This Device", 1200);
                Assert.False(g.Top.Get<Component2DText>("LoadingText").Visible);
            }
        }

        [Fact]
        public void StatsShowTheProfileTotalsForEachWeaponInTurn()
        {
            TestHost.NewSaveDir();
            using (GameDriver g = ToMainMenu())
            {
                // A finished game on level 1: pistol 30 shots, 6 hits, held 60 s; shotgun 10 shots,
                // 4 hits, held 20 s.
                PlayerLevelStatistics game = new PlayerLevelStatistics(5, 1) { Pickups = 3 };
                game.Weapons[0].BulletsFired = 30;
                game.Weapons[0].Hits = 6;
                game.Weapons[0].TotalTime = 60;
                game.Weapons[1].BulletsFired = 10;
                game.Weapons[1].Hits = 4;
                game.Weapons[1].TotalTime = 20;
                game.AllWeapons.BulletsFired = 40;
                game.AllWeapons.Hits = 10;
                // Adding one finished game gives the profile one game with these totals.
                GameSettings.Instance.Status.GetDefaultProfile().AddLevelStats(game, false);

                Open<MainMenuExtrasScreen>(g, "MenuItem2_Extras");
                Open<StatsScreen>(g, "MenuItem1");
                // Across all weapons, 10 hits in 40 shots give 25.0% accuracy.
                Assert.Equal(new[] { "1", "3", "40", "25.0%" }, new[] { Text(g, "GamesPlayed"), Text(g, "Pickups"), Text(g, "ShotsFired"), Text(g, "Accuracy") });
                // The pistol leads on both shots and time held.
                Assert.Equal("Pistol", Text(g, "FaveWeapon"));
                Tap(g, "OptionWeapon");
                // The first tap shows the pistol alone: 6 hits in 30 shots, 20.0%.
                Assert.Equal(new[] { "Pistol", "30", "20.0%" }, new[] { Text(g, "OptionWeapon"), Text(g, "ShotsFired"), Text(g, "Accuracy") });
                Tap(g, "OptionWeapon");
                // The next tap goes on to the shotgun: 4 hits in 10 shots, 40.0%.
                Assert.Equal(new[] { "Shotgun", "10", "40.0%" }, new[] { Text(g, "OptionWeapon"), Text(g, "ShotsFired"), Text(g, "Accuracy") });
                Tap(g, "BackText");
                g.RunUntil(() => g.Top is MainMenuExtrasScreen);
            }
        }

        [Fact]
        public void ExtrasMenuShowsTheStoryHelpAndCreditsAndEachReturnsToIt()
        {
            TestHost.NewSaveDir();
            using (GameDriver g = ToMainMenu())
            {
                Open<MainMenuExtrasScreen>(g, "MenuItem2_Extras");
                Open<StoryScreen>(g, "MenuItem2");
                for (int i = 0; i < 4; i++)
                {
                    // Four taps move through the story pages. The screens that come to the top are
                    // checked as the last five names recorded.
                    g.Tap(400, 240);
                    g.Frames(30);
                }
                Assert.Equal(new[] { "StoryStart1", "StoryStart2", "StoryStart3", "StoryStart4", "StatsAndHelp" }, g.TopScreens.GetRange(g.TopScreens.Count - 5, 5));

                Open<HelpScreenWp7>(g, "MenuItem3");
                g.Tap(400, 240);
                g.RunUntil(() => g.Top is MainMenuExtrasScreen);

                Open<CreditsScreen>(g, "MenuItem4");
                // The credits run for 150 frames before the tap that closes them.
                g.Frames(150);
                g.Tap(400, 240);
                g.RunUntil(() => g.Top is MainMenuExtrasScreen);
                g.Frames(40);
                // After closing, the credits screen is no longer held by the engine.
                Assert.Null(Engine.Instance.GameScreens["Credits"]);

                Tap(g, "MenuItem5");
                g.RunUntil(() => g.Top is MainMenuScreen);
            }
        }
    }
}
