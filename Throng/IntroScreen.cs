/*
 * Plays a timed intro over a full-screen black layer: the intro image fades in, holds and fades
 * out, then the press-start image and its "Press Start" text fade in and wait for the Action
 * button or a click on the text. Update drives every step through the state field and a time
 * counter that is reset to zero on each state change. Accepting input inserts the main menu with
 * its input off and relabels the text. It then fades the image out, then the black layer, and
 * finally turns menu input back on and removes the "Intro" screen.
 */
using System;
using Microsoft.Xna.Framework;
using Arands.Core;
using Arands.GameState;

namespace Throng
{
	public class IntroScreen : GameScreen
	{
        public Component2DSprite SpriteBG;
        public Component2DSprite SpriteIntro1;
        public Component2DSprite SpriteIntro2;
        public ClickableAnimatedText PressStart;
        /// <summary>
        /// These durations are compared against time, which accumulates Engine.Instance.TimeDelta,
        /// so they share its units.
        /// </summary>
        public float FadeTime = 2;
        public float WaitTime = 2;
        public float FadeOutTime = 1;

        /// <summary>
        /// Time spent in the current state; every transition sets it back to zero and drops any
        /// overshoot.
        /// </summary>
        float time = 0;
        /// <summary>
        /// The sequence runs FadeIn1, Wait, FadeOut1, FadeIn2, WaitForButton, FadeOut2, FadeOut3.
        /// </summary>
        IntroState state = IntroState.FadeIn1;

        public override void Initialize()
        {
            base.Initialize();

            var bg = new OverlayImageSettings();
            bg.TextureName = "UI/blackSquare";
            bg.Size = new Vector2(1.7777778f, 1);
            SpriteBG = (Component2DSprite)bg.CreateComponent(this);
            SpriteBG.Initialize();
            // Fully opaque from the start, so the black layer stays until FadeOut3 fades it.
            SpriteBG.Alpha = 255;
            AddComponent(SpriteBG);

            var intro1 = new OverlayImageSettings();
            intro1.TextureName = "Intro/intro";
            intro1.Size = new Vector2(1.7777778f, 1);
            SpriteIntro1 = (Component2DSprite)intro1.CreateComponent(this);
            SpriteIntro1.Initialize();
            SpriteIntro1.Alpha = 0;
            AddComponent(SpriteIntro1);

            var intro2 = new OverlayImageSettings();
            intro2.TextureName = "UI/menu_pressStart";
            intro2.Size = new Vector2(1.7777778f, 1);
            SpriteIntro2 = (Component2DSprite)intro2.CreateComponent(this);
            SpriteIntro2.Initialize();
            SpriteIntro2.Alpha = 0;
            AddComponent(SpriteIntro2);

            var pressStartText = new OverlayTextSettings();
            pressStartText.Text = "Press Start";
            // The class name decides which type CreateComponent builds, so it must stay in step
            // with the ClickableAnimatedText cast below.
            pressStartText.ClassName = "Arands.Core.ClickableAnimatedText";
            pressStartText.Position = new Vector2(-0.1069f, -0.2f);
            pressStartText.Size = new Vector2(0.5056f, 0.0847f);
            pressStartText.FontScreenHeight = new Vector2(0.07f);
            pressStartText.FontName = @"UI\ScottsFont";
            pressStartText.Tint = new Color(0.1f, 0.1f, 0.1f);
            PressStart = (ClickableAnimatedText)pressStartText.CreateComponent(this);
            PressStart.Initialize();
            PressStart.Alpha = 0;
            PressStart.ClickedAction = PressStartClicked;
            AddComponent(PressStart);
        }

        public override void Update()
        {
            base.Update();
            
            time += Engine.Instance.TimeDelta;
            switch(state)
            {
                case IntroState.FadeIn1:

                    if (time < FadeTime)
                    {
                        // Linear ramp: with FadeTime 2, time 1 gives 255 * 1 / 2 = 127.5, which
                        // the cast turns into 127.
                        SpriteIntro1.Alpha = (byte)(255 * time / FadeTime);
                        break;
                    }
                    else
                    {
                        // Pins the end value, since the ramp never reaches 255 while time is below
                        // FadeTime.
                        SpriteIntro1.Alpha = 255;
                        time = 0;
                        state = IntroState.Wait;
                    }
                    break;
                case IntroState.Wait:
                    if (time > WaitTime)
                    {
                        time = 0;
                        state = IntroState.FadeOut1;
                    }
                    break;
                case IntroState.FadeOut1:

                    if (time < FadeOutTime + 0.2f)
                    {
                        // The Math.Min cap holds full alpha for the first 0.2 of the phase, then
                        // it fades over FadeOutTime; with FadeOutTime 1, time 0.1 gives 280.5,
                        // capped to 255, and time 0.7 gives 127.
                        SpriteIntro1.Alpha = (byte)Math.Min(255d, 255d * (FadeOutTime + 0.2 - time) / FadeOutTime);
                        break;
                    }
                    else
                    {
                        SpriteIntro1.Alpha = 0;
                        time = 0;
                        state = IntroState.FadeIn2;
                    }
                    break;
                case IntroState.FadeIn2:

                    if (time < FadeTime)
                    {
                        SpriteIntro2.Alpha = (byte)(255 * time / FadeTime);
                        // The text copies the image alpha so both appear together.
                        PressStart.Alpha = SpriteIntro2.Alpha;
                        break;
                    }
                    else
                    {
                        SpriteIntro2.Alpha = 255;
                        PressStart.Alpha = SpriteIntro2.Alpha;
                        time = 0;
                        state = IntroState.WaitForButton;
                    }
                    break;
                case IntroState.WaitForButton:
                    // Only the Action button is polled here; clicks arrive through
                    // PressStartClicked.
                    if (Input.ButtonJustDownMapped(Input.ButtonID.Action))
                    {
                        ToMenuScreen();

                        break;
                    }
                    break;
                case IntroState.FadeOut2:

                    if (time < FadeOutTime + 0.2f)
                    {
                        SpriteIntro2.Alpha = (byte)Math.Min(255d, 255d * (FadeOutTime + 0.2 - time) / FadeOutTime);
                        // Only lowers the text alpha, so it follows the image down and never jumps
                        // up.
                        if (PressStart.Alpha > SpriteIntro2.Alpha) PressStart.Alpha = SpriteIntro2.Alpha;
                        break;
                    }
                    else
                    {
                        time = 0;
                        state = IntroState.FadeOut3;
                    }
                    break;
                case IntroState.FadeOut3:

                    if (time < FadeOutTime + 0.2f)
                    {
                        SpriteBG.Alpha = (byte)Math.Min(255d, 255d * (FadeOutTime + 0.2 - time) / FadeOutTime);
                        break;
                    }
                    else
                    {
						// Once the black layer has faded, the menu gets its input back and this
						// screen removes itself by the name "Intro".
						var menu = Engine.Instance.GameScreens.GetScreen<MainMenuScreen>();
                        menu.HandleInput = true;
                        Engine.Instance.GameScreens.Remove("Intro");
                    }
                    break;

            }
        }

        void ToMenuScreen()
        {
            // Inserts the main menu at position 1 of the screen list and starts its transition
            // with input off, so the menu ignores input until FadeOut3 ends.
            Engine.Instance.GameScreens.InsertState("MainMenu", 1);
			var menu = Engine.Instance.GameScreens.GetScreen<MainMenuScreen>();
			menu.TransitionIn(true);
			menu.HandleInput = false;
            PassUpdate = true;

            // Restarts the timer in FadeOut2 so the press-start image fades from full alpha.
            state = IntroState.FadeOut2;
            time = 0;

            PressStart.Text = "Loading...";
        }
        void PressStartClicked(Vector2 pos)
        {
            // Ignores clicks while the text is still fading in or already fading out.
            if (state == IntroState.WaitForButton)
                ToMenuScreen();
        }

        protected override void OnDeactivate()
        {
			// Brings the main menu in with input enabled when this screen deactivates, the same
			// end state FadeOut3 sets.
			var menu = Engine.Instance.GameScreens.GetScreen<MainMenuScreen>();
			menu.TransitionIn(true);
			menu.HandleInput = true;
            base.OnDeactivate();
        }
    }
}
