/*
 * Shows the level-complete menu over the level, pausing camera and audio while it is active and
 * resuming them when it closes. Initialize loads the menu layout, swaps in a translated background
 * for four languages, and wires the four menu items: next level, restart, stats and exit to level
 * select. Going to another level or to level select runs through the FadeScreen, whose middle
 * action removes the current level before loading the next one.
 */
using Arands.Core;
using Arands.GameState;
using System;

namespace Throng
{
    public class LevelCompleteScreen : MenuScreen
    {
        Component2DText nextLevel;
        bool lastFrameTrialMode = false;

        public override void Initialize()
        {
            
            // These flags and the settings file are set before base.Initialize so they are in
            // place when it runs.
            PassDraw = true;
            PassUpdate = false;
            CanNavigateBack = false;

            ObjectSettingsFile = "Screens/MissionCompleteScreen";
            base.Initialize();

            if (!System.Globalization.CultureInfo.CurrentUICulture.IsNeutralCulture)
            {
                var lang = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
                // A non-neutral culture in one of these languages picks a suffixed texture, so
                // "fr" loads "UI/menu_missionComplete-fr"; every other language keeps the default
                // background.
                if (lang == "fr" || lang == "es" || lang == "it" || lang == "de")
                {
                    Get<Component2DSprite>("Background").Texture = Engine.Instance.Content.LoadTextureStream("UI/menu_missionComplete-" + lang);
                }
            }

            var nextLevelItem = GetMenuItem("MenuItem0");
            nextLevelItem.OnItemSelected = (item) =>
            {

                // Settings and status are saved before the trial check, so they persist even when
                // the purchase screen is shown instead.
                MainMenuScreen.ApplyPlayerSettings(false);

                MainMenuScreen.SaveStatus();

                if (Engine.Instance.IsTrialMode)
                {
                    var buyscreen = Engine.Instance.GameScreens.GetScreen<FullVersionScreen>();
                    buyscreen.Activate();
                    // In trial mode this screen is not deactivated and no level change happens.
                    return;
                }
				var levelScreen = Engine.Instance.GameScreens.GetScreen<LevelScreen>();
                levelScreen.SetHighscore(true, false);

                var fadeScreen = Engine.Instance.GameScreens.GetScreen<FadeScreen>();
                fadeScreen.ScreenToFadeTo = null;
                // Runs at the fade's middle, removing the old level and then loading the next one.
                fadeScreen.ActionToRunAtMiddle = () => { Engine.Instance.GameScreens.GetScreen<LevelScreen>().RemoveLevel(); MainMenuScreen.NextLevel(); };
                fadeScreen.Activate();
                Deactivate(TransitionTime);

            };
            var restart = GetMenuItem("MenuItem1");
            restart.OnItemSelected = (item) =>
            {
                var levelScreen = Engine.Instance.GameScreens.GetScreen<PlayingScreen>();
                // Restarts the level song only when it is not already playing, so a running track
                // is not cut off.
                if (!Engine.Instance.Audio.IsSongPlaying(levelScreen.LevelSettings.SongId))
                {
                    Engine.Instance.Audio.PlaySong(levelScreen.LevelSettings.SongId, 2);
                }
                Deactivate(TransitionTime);
                levelScreen.CurrentState = PlayingScreenState.Playing;
                levelScreen.BeginWave();
                // Turns back off the global highscore component that OnActivate turned on.
                Highscores.HighscoreComponent.Global.Enabled = false;
            };
            var stats = GetMenuItem("MenuItem2");
            stats.OnItemSelected = StatsClicked;
            var exitToMenu = GetMenuItem("MenuItem3");
            exitToMenu.OnItemSelected = ExitToMenu;


        }

        public override void Update()
        {
            base.Update();
            if (Input.ButtonJustDownMapped(Input.ButtonID.Start))
            {
                // Start opens the stats screen, the same as the stats menu item.
                StatsClicked(null);
            }
        }

        public override void NavigateBack()
        {
            ExitToMenu(null);
        }

        void StatsClicked(MenuScreen.Item itm)
        {
            var screen = Engine.Instance.GameScreens.GetScreen<StatsScreen>();
            screen.Activate();
        }

        void ExitToMenu(MenuScreen.Item item)
        {
            AdController.RefreshAds();

            // Stores the current in-progress level state in the status before it is saved.
            GameSettings.Instance.Status.InProgressLevel = InProgressLevelState.GetCurrent();
            MainMenuScreen.SaveStatus();

            var fadeScreen = Engine.Instance.GameScreens.GetScreen<FadeScreen>();
            fadeScreen.ScreenToFadeTo = null;
            fadeScreen.ActionToRunAtEnd = null;
            fadeScreen.ActionToRunAtMiddle = () => { Engine.Instance.GameScreens.GetScreen<LevelScreen>().RemoveLevel(); Engine.Instance.GameScreens.GetScreen<GameScreen>("LevelSelect").Activate(); };
            fadeScreen.Activate();
            Deactivate(TransitionTime);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            //store highscore
            Highscores.HighscoreComponent.Global.Enabled = true;
            Analytics.ForceDisableSending = false;
            MainMenuScreen.ApplyLevelProgress(true);
            MainMenuScreen.SaveStatus();
            //pause
            Arands.Core.Engine.Instance.Camera.Enabled = false;
            Arands.Core.Engine.Instance.Audio.Pause(false);
            Arands.Core.Engine.Instance.GameScreens.GetScreen<LevelScreen>().BloomLerpTo(1, 1);
            AdController.CanShowAds = false;
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            // Reverses OnActivate's pause; the bloom and ad changes are skipped when no
            // LevelScreen is found.
            Arands.Core.Engine.Instance.Camera.Enabled = true;
            Arands.Core.Engine.Instance.Audio.Resume();
            var levelScreen = Engine.Instance.GameScreens.GetScreen<LevelScreen>();
            if (levelScreen != null) 
            {
                levelScreen.BloomLerpTo(0, 1);
                AdController.CanShowAds = true;
            }
            
        }
    }
}
