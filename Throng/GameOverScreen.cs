/*
 * Game-over menu drawn over the finished level, plus a help screen. When the transition in first
 * completes, it either opens the purchase screen in trial mode or asks LevelScreen for highscore
 * entry, and it tracks whether the score was recorded; SaveState and RestoreState carry that flag
 * so a restored screen does not prompt again once the score is set. Its menu items continue to the
 * next level (gated on unlock and purchase), restart, open stats, or fade back to level select.
 * The help screen shows a localized image and closes on a tap or cancel.
 */
using Arands.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Arands.GameState;
using Highscores;
using System.Globalization;

namespace Throng
{
    public class GameOverScreen : MenuScreen
    {

        /// <summary>
        /// Becomes true only through OnSetScoreComplete or a later transition-in with no pending
        /// prompt. It is the only value SaveState persists.
        /// </summary>
        bool highscoreSet = false;

        public override object SaveState()
        {
            return highscoreSet;
        }

        public override void RestoreState(object state)
        {
            highscoreSet = (bool)state;
            // Restoring false re-arms the prompt, so it shows at the next completed transition-in.
            stillNeedToShowHighscoreEntry = !highscoreSet;
        }

        /// <summary>
        /// Starts true so the first completed transition-in prompts. It is cleared after prompting
        /// and re-armed only by Purchased or RestoreState.
        /// </summary>
        bool stillNeedToShowHighscoreEntry = true;

        protected override void OnTransitionInComplete()
        {
            if (stillNeedToShowHighscoreEntry)
            {
                if (Engine.Instance.IsTrialMode)
                {
                    Engine.Instance.GameScreens.GetScreen<FullVersionScreen>().Activate();
                    // Purchased only re-arms the flag, so after a purchase the highscore prompt
                    // appears at the next completed transition-in and not at once.
                    Engine.Instance.GameScreens.GetScreen<FullVersionScreen>().OnPurchaseAction = Purchased;
                }
                else
                {
                    Engine.Instance.GameScreens.GetScreen<LevelScreen>().SetHighscore(false, true, OnSetScoreComplete);
                }
                // In the non-trial branch this stays false until LevelScreen calls
                // OnSetScoreComplete.
                highscoreSet = false;
                stillNeedToShowHighscoreEntry = false;
            }
            else
            {
                // Reached on later transition-ins, for example when returning from the stats or
                // purchase screen.
                highscoreSet = true;
            }
        }

        void Purchased()
        {
            stillNeedToShowHighscoreEntry = true;
        }

        void OnSetScoreComplete()
        {
            highscoreSet = true;
        }

        #region Initialization

        public override void Initialize()
        {
            // The level stays drawn underneath but stops updating.
            this.PassDraw = true;
            this.PassUpdate = false;
            CanNavigateBack = false;

            ObjectSettingsFile = "Screens/GameOverScreen";
            base.Initialize();

            // For fr, es, it or de the background is swapped, e.g. "de" loads
            // "UI/menu_gameOver-de". Other languages keep the texture from the settings file.
            if (!CultureInfo.CurrentUICulture.IsNeutralCulture)
            {
                string lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
                if (lang == "fr" || lang == "es" || lang == "it" || lang == "de")
                {
                    Get<Component2DSprite>("Background").Texture = Engine.Instance.Content.LoadTextureStream("UI/menu_gameOver-" + lang);
                }
            }

            // Items are looked up by name from Screens/GameOverScreen: MenuItem0 to MenuItem3 are
            // next level, restart, stats and exit, so those names must exist there.
            nextLevelItem = GetMenuItem("MenuItem0");
            nextLevelItem.OnItemSelected = NextLevel;
            Item restart = GetMenuItem("MenuItem1");
            restart.OnItemSelected = item =>
                {
                    // The old level is removed with RemoveLevel(false) inside StartLevel's action,
                    // while this screen starts closing straight away.
                    MainMenuScreen.StartLevel(() =>
                    {
                        Engine.Instance.GameScreens.GetScreen<LevelScreen>().RemoveLevel(false);
                    });

                    this.Deactivate(TransitionTime);
                };

            Item stats = GetMenuItem("MenuItem2");
            stats.OnItemSelected = StatsClicked;

            Item back = GetMenuItem("MenuItem3");
            back.OnItemSelected = ExitToMenu;
        }

        Item nextLevelItem;

        bool lastFrameTrialMode = false;
        /// <summary>
        /// Check order matters: a locked level plays the negative sound only, and an unlocked but
        /// unpurchased one also opens the purchase screen. Otherwise the level swap runs at the
        /// fade's midpoint, hidden behind the fade.
        /// </summary>
        private void NextLevel(Item item)
        {
            if (!GameSettings.Instance.Status.IsNextLevelUnlocked(GameSettings.Instance.CurrentLevelId))
            {
                Engine.Instance.Audio.Play("menu_negative");
                return;
            }

            if (!GameSettings.Instance.Status.IsNextLevelPurchased(GameSettings.Instance.CurrentLevelId))
            {
                Engine.Instance.Audio.Play("menu_negative");
                Engine.Instance.GameScreens.GetScreen<FullVersionScreen>().Activate();
                return;
            }

            FadeScreen fadeScreen = Engine.Instance.GameScreens.GetScreen<FadeScreen>();
            fadeScreen.ScreenToFadeTo = null;
            fadeScreen.ActionToRunAtMiddle = () =>
                    {
                        Engine.Instance.GameScreens.GetScreen<LevelScreen>().RemoveLevel();

                        MainMenuScreen.NextLevel();
                    };

            fadeScreen.Activate();

            this.Deactivate(TransitionTime);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Re-enables highscores and analytics, stops the camera, unpauses audio, ramps bloom
            // to 1, and saves settings and status as soon as the screen opens.
            Highscores.HighscoreComponent.Global.Enabled = true;

            Analytics.ForceDisableSending = false;

            Engine.Instance.Camera.Enabled = false;

            Engine.Instance.Audio.Pause(false);

            Engine.Instance.GameScreens.GetScreen<LevelScreen>().BloomLerpTo(1, 1f);

            MainMenuScreen.ApplyPlayerSettings(false);
            MainMenuScreen.SaveStatus();

            AdController.CanShowAds = false;
        }

        public override void UpdateTransitionIn(float amount, bool forwards)
        {
            base.UpdateTransitionIn(amount, forwards);

            if (!GameSettings.Instance.Status.IsNextLevelUnlocked(GameSettings.Instance.CurrentLevelId))
            {
                // Runs after the base sets this frame's alpha, so a locked Next Level item shows
                // at 20% of it, e.g. 255 becomes 51.
                nextLevelItem.TextObj.Alpha = (byte)(0.2f * nextLevelItem.TextObj.Alpha);
            }
        }

        public override void UpdateTransitionOut(float amount, bool forwards)
        {
            base.UpdateTransitionOut(amount, forwards);

            if (!GameSettings.Instance.Status.IsNextLevelUnlocked(GameSettings.Instance.CurrentLevelId))
            {
                nextLevelItem.TextObj.Alpha = (byte)(0.2f * nextLevelItem.TextObj.Alpha);
            }
        }
        
        protected override void OnDeactivate()
        {
            base.OnDeactivate();
        }

        #endregion

        public override void Update()
        {
            base.Update();

            // Start opens the stats screen, just as MenuItem2 does.
            if (Input.ButtonJustDownMapped(Input.ButtonID.Start))
            {
                StatsClicked(null);
            }

            lastFrameTrialMode = false;
        }

        public override void NavigateBack()
        {
            // Back takes the same fade to level select as MenuItem3.
            ExitToMenu(null);
        }

        #region Menu Item Handlers

        void StatsClicked(Item itm)
        {
            Engine.Instance.GameScreens.GetScreen<StatsScreen>().Activate();
        }

        void ExitToMenu(Item item)
        {
            // Ads are refreshed before leaving, while OnActivate had turned them off for this
            // screen.
            AdController.RefreshAds();

            FadeScreen fadeScreen = Engine.Instance.GameScreens.GetScreen<FadeScreen>();
            fadeScreen.ScreenToFadeTo = null;
            fadeScreen.ActionToRunAtMiddle = () =>
            {
                // The level is removed only at the fade's midpoint, so it stays visible until the
                // screen is covered.
                Engine.Instance.GameScreens.GetScreen<LevelScreen>().RemoveLevel();
                Engine.Instance.GameScreens.GetScreen<GameScreen>("LevelSelect").Activate();
            };

            fadeScreen.Activate();

            this.Deactivate(TransitionTime);
        }
        #endregion
    }

    public class HelpScreenWp7 : GameScreen
    {
        public HelpScreenWp7()
        {
            // Takes over the screen, with nothing underneath drawn or updated. The minimum aspect
            // ratio is 5/3, about 1.67.
            this.PassDraw = false;
            this.PassUpdate = false;
            this.minAspectRatio = 5f / 3f;
        }

        #region Initialization

        public override void Initialize()
        {
            ObjectSettingsFile = "Screens/HelpScreen";
            base.Initialize();
            if (!CultureInfo.CurrentUICulture.IsNeutralCulture)
            {
                string lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
                if (lang == "fr" || lang == "es" || lang == "it" || lang == "de")
                {
                    // Same language rule as the game-over background, here with the
                    // "UI/menu_help-" prefix.
                    Get<Component2DSprite>("Background").Texture = Engine.Instance.Content.LoadTextureStream("UI/menu_help-" + lang);
                }
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Reset on each activation, then summed from frame deltas in Update.
            activatedTime = 0f;
        }

        #endregion

        float activatedTime;

        public override void Update()
        {
            base.Update();

            // Any tap or the mapped cancel button closes the screen.
            if (TouchTwinStick.JustTapped || Input.ButtonJustDownMapped(Input.ButtonID.Cancel))
            {
                NavigateBack();
            }

            activatedTime += Engine.Instance.TimeDelta;
        }

    }

}
