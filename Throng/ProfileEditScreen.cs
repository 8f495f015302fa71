/*
 * Lets the player edit the default profile. Tapping the name opens the system keyboard, and a
 * non-empty result renames the profile and saves status. A single touch on the colour bar sets the
 * profile colour from the touch's horizontal position and tints the preview sprite. The name
 * dialog opens by itself on activation until a name has been entered once, and Back leaves the
 * screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using Arands.Core;
using Arands.GameState;

namespace Throng
{
	public class ProfileEditScreen : MenuScreen
	{
		Component2DSprite playerSpriteOverlay;
		Component2DSprite colourSlider;

		ClickableAnimatedText userName;
		ClickableAnimatedText btnBack;

		bool isSliding;
		Rectangle sliderRect;

		public static string GetPlayerName()
		{
			return GameSettings.Instance.Status.GetDefaultProfile().Name;
		}


		public ProfileEditScreen()
		{
			PassUpdate = false;
			PassDraw = false;

			minAspectRatio = 5.0f / 3.0f; // Min aspect ratio of 5:3 (1.666...)
		}

		public override void Initialize()
		{
			ObjectSettingsFile = "Screens/ColourSelectScreen";
			base.Initialize();


			playerSpriteOverlay = Get<Component2DSprite>("AvengerOverlay");
			playerSpriteOverlay.Tint = GameSettings.Instance.Status.GetDefaultProfile().Colour;

			colourSlider = Get<Component2DSprite>("ColourPicker");
			sliderRect = colourSlider.DestRect;
			// Touches up to 5 pixels outside the drawn bar still count.
			sliderRect.Inflate(5, 5);

			userName = Get<ClickableAnimatedText>("UserName");
			userName.AnimationEnabled = false;
			userName.AnimateWhenMouseDown = true;
			userName.DrawButtonBorder = false;
			userName.ClickedAction += UserNameClicked;
			userName.Text = GetPlayerName();

			btnBack = Get<ClickableAnimatedText>("BtnBack");
			btnBack.ClickedAction = BackClicked;
			btnBack.ExtraClickBorder = 10;
			btnBack.AnimationEnabled = false;
		}

		void BackClicked(Vector2 pos)
		{
			NavigateBack();
		}

		private void OnNameEntered(IAsyncResult ar)
		{
			string name = Guide.EndShowKeyboardInput(ar);

			if (!string.IsNullOrEmpty(name))
			{
				// The label shows the name reduced to characters the font supports, with spaces as
				// replacements, while the profile stores the name as typed.
				userName.Text = TextUtils.GetSupportedString(userName.Font, name, ' ');
				GameSettings.Instance.Status.GetDefaultProfile().Name = name;
				GameSettings.Instance.Status.HasEnteredName = true;

				MainMenuScreen.SaveStatus();
			}

		}

		protected override void OnActivate()
		{
			base.OnActivate();

			if (!GameSettings.Instance.Status.HasEnteredName)
			{
				ShowEnterNameDialog();
			}
		}

		void UserNameClicked(Vector2 pos)
		{
			ShowEnterNameDialog();
		}

		private void ShowEnterNameDialog()
		{
			Guide.BeginShowKeyboardInput(PlayerIndex.One, Engine.Instance.Resources.GetString("HighScoresName"), 
			                             Engine.Instance.Resources.GetString("HighScoresEnterNamePrompt"), GetPlayerName(), OnNameEntered, null);
		}

		public override void Update()
		{
			base.Update();

			if (Input.ButtonDownMapped(Buttons.Back))
			{
				NavigateBack();
			}
			else if (TouchTwinStick.TouchCount == 1)
			{
				var pos = TouchTwinStick.FirstTouch;

				HandleColourSlider(pos);
			}
		}

		void HandleColourSlider(Vector2 pos)
		{
			if (sliderRect.Contains((int)pos.X, (int)pos.Y))
			{
				// Hue runs from 0 to just under 1 across the inflated bar. With X = 100 and Width
				// = 200, a touch at x = 150 gives 0.25.
				float hue = (pos.X - sliderRect.X) / sliderRect.Width;
				var col = ColourUtils.ColorHSV(hue, 1, 1, 1);
				
				GameSettings.Instance.Status.GetDefaultProfile().Colour = col;
				playerSpriteOverlay.Tint = col;
			}
		}
	}
}
