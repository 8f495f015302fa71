/*
 * Shows the intro image with a loading bar while startup runs. Initialize starts the shared
 * LoadingProgress tracker and logs its first step. Update then drives the bar from that tracker,
 * the same way the level loading screen does.
 */
using System;
using Arands.Core;
using Arands.GameState;
using Microsoft.Xna.Framework;

namespace Throng
{
	public class LogoScreen : GameScreen
	{
		public LevelBarSprite LoadingBar;
		
		public LogoScreen()
		{
			PassDraw = false;
			PassUpdate = false;
		}
		
		public override void Initialize()
		{			
			OverlayImageSettings overlaySettings = new OverlayImageSettings();
			
			overlaySettings.TextureName = "Intro/intro";
			
			float width = 1.6666666f;
			
			overlaySettings.Size = new Vector2(width, 1);
			
			AddComponent( overlaySettings.CreateComponent(this) );
			
			// The bar is 1.21 by 0.06 in screen units, and both of its textures are regions of the
			// UI sheet.
			LoadingBar = AddLevelBar("UI/ui_sheet", "UI/ui_sheet", new Vector2(1.21f, 0.06f), new Vector2(-0.6f, 0.38f), new Vector2(0, 0.5f), 0,
				true, new Vector4(0, 0, 0.5f, 0.125f), new Vector4(0.5625f, 0.84375f, 0.8125f, 0.96875f) );
			
			base.Initialize();
			
			LoadingProgress.Start();
			LoadingProgress.LogProgress(0, 0.05f);
			
		}
		
		public override void Update()
		{
			base.Update();
			
			// The hue cycles each time TimeTotal advances by 5, and Amount is capped at 1.
			LoadingBar.Tint = ColourUtils.ColorHSV((float)(Engine.Instance.TimeTotal * 0.2 % 1d), 0.4f, 1f, 1);
			LoadingBar.Amount = Math.Min( 1, LoadingProgress.Position );
			LoadingProgress.Update(Engine.Instance.TimeDelta);
		}
	}
}
