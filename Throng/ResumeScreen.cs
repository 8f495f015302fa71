/*
 * Overlay over a paused level, with the level still drawn but not updated. Back fades out and, at
 * mid-fade, removes the level and opens the level select for the current mode. A tap closes the
 * overlay and allows ads again.
 */
using System;

using Arands.Core;
using Arands.GameState;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace Throng
{
	public class ResumeScreen : GameScreen
	{
		public Component2DText ReadyText;

		public ResumeScreen()
		{
			minAspectRatio = 5.0f / 3.0f; // Min aspect ratio of 5:3 (1.666...)
		}

		public override void Initialize()
		{
			PassDraw = true;
			PassUpdate = false;

			ObjectSettingsFile = "Screens/ResumeScreen";
			base.Initialize();

			var background = Get<Component2DSprite>("Background");
			// Sizes the background to the screen's aspect ratio by one unit high so it spans the
			// full width.
			background.Settings.Size = new Vector2(Engine.Instance.ScreenAspectRatio, 1);
			background.ApplySettings(background.Settings);
			ReadyText = Get<Component2DText>("ReadyButton");
		}

		public override void Update()
		{
			base.Update();

			if (Arands.Core.Input.ButtonJustDownMapped(Buttons.Back))
			{
				FadeScreen fadeScreen = Engine.Instance.GameScreens.GetScreen<FadeScreen>();
				
				fadeScreen.ScreenToFadeTo = null;
				fadeScreen.ActionToRunAtEnd = null;
				
				Action middleFunction = () => {
					var plScreen = Engine.Instance.GameScreens.GetScreen<LevelScreen>();
					
					if (plScreen != null)
					{
						plScreen.RemoveLevel();
						
						if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
						{
							Engine.Instance.GameScreens.GetScreen<GameScreen>("LevelSelectDM").Activate();
						}
						else
						{
							Engine.Instance.GameScreens.GetScreen<GameScreen>("LevelSelect").Activate();
						}
					}
				};
				
				fadeScreen.ActionToRunAtMiddle = middleFunction;
				fadeScreen.Activate();
					
				Deactivate(0.05f);
			}
			else if (Arands.Core.TouchTwinStick.JustTapped)
			{
				AdController.CanShowAds = true;
				
				Deactivate(0.1f);
			}
		}
	}
}
