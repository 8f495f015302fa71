/*
 * Shows a series of slots, each pairing an optional text with an optional image, one slot at a
 * time, over a screen that keeps drawing underneath but stops updating. The constructor builds
 * every component from the settings and pads the text and image lists to the same length so an
 * index means the same slot in both. The first two buttons, or the mapped Action and Cancel
 * inputs, move forward and back through SetCurrentMessage. Moving past the last slot deactivates
 * the screen and raises OnMessagesComplete. Activation resets to slot 0, disables the camera,
 * pauses audio and raises bloom on any LevelScreen, and deactivation reverses these.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Arands.Core;
using Arands.GameState;

namespace Throng
{
	public class MessageScreen : MenuScreen
	{
		public MessageScreenSettings Settings;
		
		List<Component2DText> txtMessages = new List<Component2DText>();
		List<Component2DSprite> imgMessages = new List<Component2DSprite>();
		Component2DSprite spriteBackground;
		Component2DText txtTitle;
		ClickableAnimatedText txtNext;
		ClickableAnimatedText txtBack;
		/// <summary>
		/// Index of the visible slot, set back to 0 on each activation.
		/// </summary>
		int currentMessage;
		
		public SimpleAction OnMessagesComplete;
		
		public MessageScreen(MessageScreenSettings mss)
			: base()
		{
			Name = mss.Name;
			Settings = mss;
			PassDraw = true;
			PassUpdate = false;
			
			SfxItemChanged = "menu_up_down";
			SfxScreenForward = "menu_forward";
			SfxScreenBack = "menu_back";
			
			if (mss.Background != null)
			{
				spriteBackground = (Component2DSprite)mss.Background.CreateComponent(this);
				spriteBackground.Initialize();
				AddComponent(spriteBackground);
			}

			if (mss.Title != null)
			{
				txtTitle = (Component2DText)mss.Title.CreateComponent(this);
				txtTitle.Initialize();
				AddComponent(txtTitle);
			}
			
			if (Settings.Buttons != null)
			{
				for (int i = 0; i < Settings.Buttons.Count; i++)
				{
					ClickableAnimatedText txt = (ClickableAnimatedText)Settings.Buttons[i].CreateComponent(this);
					txt.AnimationEnabled = false;
					txt.Initialize();

					// Only the first two buttons get click actions: index 0 goes forward and index
					// 1 goes back. Any further buttons are added with no action set here.
					if (i == 0)
					{
						txtNext = txt;
						txtNext.ClickedAction = NextClicked;
					}
					else if (i == 1)
					{
						txtBack = txt;
						txtBack.ClickedAction = BackClicked;
					}
					
					AddComponent(txt);
				}
			}
			
			for (int i = 0; i < Settings.Messages.Count; i++)
			{
				// A null entry still takes a slot, so text index i keeps matching image index i.
				if (Settings.Messages[i] == null)
				{
					txtMessages.Add(null);
				}
				else
				{
					Component2DText txt = (Component2DText)Settings.Messages[i].CreateComponent(this);
					txt.Initialize();
					// Only slot 0 starts out visible.
					if (i > 0)
					{
						txt.Visible = false;
					}
					AddComponent(txt);
					txtMessages.Add(txt);
				}
			}
			
			for (int i = 0; i < Settings.Images.Count; i++)
			{
				if (Settings.Images[i] == null)
				{
					imgMessages.Add(null);
				}
				else
				{
					Component2DSprite spr = (Component2DSprite)Settings.Images[i].CreateComponent(this);
					spr.Initialize();
					if (i > 0)
					{
						spr.Visible = false;
					}
					AddComponent(spr);
					imgMessages.Add(spr);
				}
			}

			// Pads the shorter list with nulls, because SetCurrentMessage reads imgMessages at
			// every index of txtMessages. For example, 3 messages and 1 image give images [img,
			// null, null].
			while (imgMessages.Count < txtMessages.Count)
			{
				imgMessages.Add(null);
			}

			while (txtMessages.Count < imgMessages.Count)
			{
				txtMessages.Add(null);
			}
		}
		
		public override void Update()
		{
			base.Update();

			if (Input.ButtonJustDownMapped(Arands.Core.Input.ButtonID.Action))
			{
				NextClicked(Vector2.Zero); //Select button continues tutorial
			}
			else if (Input.ButtonJustDownMapped(Arands.Core.Input.ButtonID.Cancel))
			{
				BackClicked(Vector2.Zero);
			}
		}
		
		void NextClicked(Vector2 pos)
		{
			// With 3 slots, Next from slot 0 or 1 advances, while Next from slot 2 closes the
			// screen.
			if (currentMessage < txtMessages.Count-1)
			{
				SetCurrentMessage(currentMessage + 1);
			}
			else
			{
				Deactivate(TransitionTime);
				Engine.Instance.GarbageCollectCounter = 5;
			
				if (OnMessagesComplete != null)
				{
					OnMessagesComplete();
				}
			}
		}
		
		void BackClicked(Vector2 pos)
		{
			// When CanNavigateBack is false, Back does nothing, so the screen can only be left by
			// going forward.
			if (Settings.CanNavigateBack)
			{
				if (currentMessage > 0)
				{
					SetCurrentMessage(currentMessage - 1);
				}
				else
				{
					Deactivate(TransitionTime);
					Engine.Instance.GarbageCollectCounter = 5;
				}
			}
		}
		
		void SetCurrentMessage(int newMsgId)
		{
			for (int i = 0; i < txtMessages.Count; i++)
			{
				// Null slots are skipped, so a slot with only text or only an image shows just
				// that part.
				bool visible = (newMsgId == i);
				if (txtMessages[i] != null)
				{
					txtMessages[i].Visible = visible;
				}
				if (imgMessages[i] != null)
				{
					imgMessages[i].Visible = visible;
				}
			}
			
			currentMessage = newMsgId;
		}
		
		protected override void OnActivate()
		{
			base.OnActivate();
			
			SetCurrentMessage(0);
			
			Engine.Instance.Camera.Enabled = false;
			Engine.Instance.Audio.Pause(false);
			
			LevelScreen s = Engine.Instance.GameScreens.GetScreen<LevelScreen>();
			if (s != null)
			{
				s.BloomLerpTo(1, 1.0f);
			}
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			
			Engine.Instance.Camera.Enabled = true;
			Engine.Instance.Audio.Resume();
			
			LevelScreen s = Engine.Instance.GameScreens.GetScreen<LevelScreen>();
			if (s != null)
			{
				s.BloomLerpTo(0, 1.0f);
			}
		}
	}
}
