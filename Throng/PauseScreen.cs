/*
 * Pause menu, drawn over a screen that keeps drawing but stops updating, with its layout loaded
 * from the Screens/PauseScreen settings file. Initialize finds the background and four menu items
 * by name and attaches actions to them: resume, open the options screen, apply settings and start
 * a level through MainMenuScreen, and exit to level select. Activation disables the camera, pauses
 * audio, raises level bloom and blocks ads, and deactivation undoes these. The background alpha
 * follows the transition amount.
 */
using Arands.Core;
using Arands.GameState;

namespace Throng
{
	public class PauseScreen : MenuScreen
	{
		private Component2DSprite background;

		public PauseScreen()
			: base()
		{
			PassDraw = true;
			PassUpdate = false;

			SfxItemChanged = "menu_up_down";
			SfxScreenForward = "menu_forward";
			SfxScreenBack = "menu_back";
		}
		
		public override void Initialize()
		{
			ObjectSettingsFile = "Screens/PauseScreen";
			base.Initialize();
			
			background = Get<Component2DSprite>("Background");
			
			// Neutral cultures are skipped. A specific culture in French, Spanish, Italian or
			// German swaps in a localized paused texture, so de-DE loads UI/menu_paused-de.
			if (System.Globalization.CultureInfo.CurrentUICulture.IsNeutralCulture == false)
			{
				string lang = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
				if (lang == "fr" || lang == "es" || lang == "it" || lang == "de")
				{
					background.Texture = Engine.Instance.Content.LoadTextureStream("UI/menu_paused-"+lang);
				}
			}

			MenuScreen.Item item = GetMenuItem("MenuItem0");
			item.OnItemSelected = (MenuScreen.Item it) => { Deactivate(TransitionTime) ; };

			item = GetMenuItem("MenuItem1");
			item.OnItemSelected = (MenuScreen.Item it) =>
										{
											Engine.Instance.GameScreens.GetScreen<GameOptionsScreen>().Activate();
										};

			item = GetMenuItem("MenuItem2");
			item.OnItemSelected = (MenuScreen.Item it) =>
				{
					MainMenuScreen.ApplyPlayerSettings(true);
					MainMenuScreen.SaveStatus();

					// Removing the current level is handed to StartLevel as an action instead of
					// being run here.
					MainMenuScreen.StartLevel(() =>
						{
							Engine.Instance.GameScreens.GetScreen<LevelScreen>().RemoveLevel(false);
						});
					Deactivate(TransitionTime);
				};

			item = GetMenuItem("MenuItem3");
			item.OnItemSelected = ExitToMenu;
			// Level 0 and deathmatch store no in-progress state in ExitToMenu, so their label
			// leaves out saving.
			if (GameSettings.Instance.CurrentLevelId == 0 || GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
			{
				item.TextObj.Text = Engine.Instance.Resources.GetString("PauseExit");
			}
			else
			{
				item.TextObj.Text = Engine.Instance.Resources.GetString("PauseSaveAndExit");
			}
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			Engine.Instance.Camera.Enabled = false;
			Engine.Instance.Audio.Pause(false);
			Engine.Instance.GameScreens.GetScreen<LevelScreen>().BloomLerpTo(1, 1.0f);

			AdController.CanShowAds = false;
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			Engine.Instance.Camera.Enabled = true;
			Engine.Instance.Audio.Resume();

			LevelScreen s = Engine.Instance.GameScreens.GetScreen<LevelScreen>();
			// Ads are allowed again only when a LevelScreen is found.
			if (s != null)
			{
				s.BloomLerpTo(0, 1.0f);
				AdController.CanShowAds = true;
			}
		}

		private void ExitToMenu(MenuScreen.Item item)
		{
			AdController.RefreshAds();

			// Only campaign levels past 0 store in-progress state and menu position so play can be
			// resumed.
			if (GameSettings.Instance.CurrentLevelId > 0 && GameSettings.Instance.Mode == ThrongGameMode.Campaign)
			{
				GameSettings.Instance.Status.InProgressLevel = InProgressLevelState.GetCurrent();
				MenuSystemState.Current = MenuSystemState.GetCurrent();
			}

			MainMenuScreen.SaveStatus();

			FadeScreen s = Engine.Instance.GameScreens.GetScreen<FadeScreen>();
			// Clears the end action and target screen left from any earlier use of the shared fade
			// screen. At the midpoint of the fade, the level is removed and the level select that
			// fits the mode is opened.
			s.ScreenToFadeTo = null;
			s.ActionToRunAtEnd = null;
			s.ActionToRunAtMiddle = () => 
				{
					Engine.Instance.GameScreens.GetScreen<LevelScreen>().RemoveLevel();
					if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
					{
						Engine.Instance.GameScreens.GetScreen<GameScreen>("LevelSelectDM").Activate();
					}
					else
					{
						Engine.Instance.GameScreens.GetScreen<GameScreen>("LevelSelect").Activate();
					}
				};
			s.Activate();

			Deactivate(TransitionTime);
		}

		public override void UpdateTransitionOut(float amount, bool forwards)
		{
			base.UpdateTransitionOut(amount, forwards);

			// The cast truncates, so for amount 0.25 fading out gives 191 (255 × 0.75 = 191.25),
			// and fading in gives 63 (63.75).
			background.Alpha = (byte)(255 * (1.0f - amount));
		}

		public override void UpdateTransitionIn(float amount, bool forwards)
		{
			base.UpdateTransitionIn(amount, forwards);

			background.Alpha = (byte)(255 * amount);
		}
	}
}
