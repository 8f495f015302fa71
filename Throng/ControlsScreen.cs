/*
 * Shows a full-screen controls image or help image, with text buttons to continue, go back or
 * switch between the two. The mode button and the gold mode label both toggle the images through
 * ModeClicked, and gamepad buttons in Update call the same handlers as clicks. IsContinueAllowed
 * and IsBackAllowed are read on activation to show or hide those buttons, and the handlers check
 * them again, so a hidden button's input does nothing. Both images fade with the screen
 * transitions.
 */
using Arands.Core;
using Arands.GameState;
using Arands.Util;
using Microsoft.Xna.Framework;

namespace Throng
{
    public class ControlsScreen : MenuScreen
    {
        public bool IsContinueAllowed = false;
        public bool IsBackAllowed = true;

        /// <summary>
        /// Starts as Controls, the enum's zero value, which matches the visible background and the
        /// label's first text.
        /// </summary>
        private HelpMode currentMode;

        enum HelpMode
        {
            Controls,
            Help
        }

        private Component2DSprite spriteBGControls;
        private Component2DSprite spriteBGHelp;
        private ClickableAnimatedText btnBack;
        private ClickableAnimatedText btnFwd;
        private ClickableAnimatedText btnMode;
        private ClickableAnimatedText modeText;

        public ControlsScreen()
        {
            PassDraw = true;
            PassUpdate = false;
        }

        public override void Initialize()
        {
            base.Initialize();

            spriteBGControls = new OverlayImageSettings
            {
                TextureName = "UI/menu_controls",
                Size = new Vector2(16f / 9f, 1f),
            }.CreateComponent(this) as Component2DSprite;
            spriteBGControls.Initialize();
            AddComponent(spriteBGControls);

            spriteBGHelp = new OverlayImageSettings
            {
                TextureName = "UI/menu_help",
                Size = new Vector2(16f / 9f, 1f),
            }.CreateComponent(this) as Component2DSprite;
            spriteBGHelp.Initialize();
            // The help image starts hidden because the screen opens in Controls mode.
            spriteBGHelp.Visible = false;
            AddComponent(spriteBGHelp);


            // Shared vertical position that places all the buttons on one row.
            float yOffset = 0.3473837f;
            btnFwd = new OverlayTextSettings
            {
                ClassName = "Arands.Core.ClickableAnimatedText",
                Text = "Continue >>",
                Position = new Vector2(0f, yOffset),
                Size = new Vector2(0.53f, 0.1f),
                FontScreenHeight = new Vector2(0.045f),
                FontName = @"UI\ScottsFont",
                AlignH = HorizontalAlignment.Right,
            }.CreateComponent(this) as ClickableAnimatedText;
            btnFwd.ClickedAction = ForwardClicked;
            btnFwd.AnimationEnabled = false;
            btnFwd.Initialize();
            AddComponent(btnFwd);

            btnMode = new OverlayTextSettings
            {
                ClassName = "Arands.Core.ClickableAnimatedText",
                Text = @"Viewing:",
                Position = new Vector2(-0.24636629f, yOffset),
                Size = new Vector2(0.24636629f, 0.045f),
                FontScreenHeight = new Vector2(0.045f),
                FontName = @"UI\ScottsFont",
                AlignH = HorizontalAlignment.Left,
            }.CreateComponent(this) as ClickableAnimatedText;
            btnMode.ClickedAction = ModeClicked;
            btnMode.Initialize();
            AddComponent(btnMode);

            modeText = new OverlayTextSettings
            {
                ClassName = "Arands.Core.ClickableAnimatedText",
                Text = currentMode.ToString(),
                Position = new Vector2(0f, yOffset),
                Size = new Vector2(0f, 0f),
                FontScreenHeight = new Vector2(0.045f),
                FontName = @"UI\ScottsFont",
                Tint = new Color(255, 215, 0, 255),
            }.CreateComponent(this) as ClickableAnimatedText;
            modeText.ClickedAction = ModeClicked;
            modeText.Initialize();
            AddComponent(modeText);

            btnBack = new OverlayTextSettings
            {
                ClassName = "Arands.Core.ClickableAnimatedText",
                Text = "<< Back",
                Position = new Vector2(-0.53f, yOffset),
                Size = new Vector2(0.2f, 0.045f),
                FontScreenHeight = new Vector2(0.045f),
                FontName = @"UI\ScottsFont",
                AlignH = HorizontalAlignment.Left
            }.CreateComponent(this) as ClickableAnimatedText;
            btnBack.ClickedAction = BackClicked;
            btnBack.AnimationEnabled = false;
            btnBack.Initialize();
            AddComponent(btnBack);
        }

        protected override void OnActivate()
        {
            // Visibility is refreshed on each activation, so the flags must be set before the
            // screen activates.
            btnFwd.Visible = IsContinueAllowed;
            btnBack.Visible = IsBackAllowed;
            base.OnActivate();
        }

        private void ForwardClicked(Vector2 pos)
        {
            // Checked here as well as through visibility because Update calls this for the Action
            // button even when the button is hidden.
            if (IsContinueAllowed)
            {
                Deactivate(TransitionTime);
            }
        }

        private void BackClicked(Vector2 pos)
        {
            // Leaves the same way as ForwardClicked; only the guarding flag differs.
            if (IsBackAllowed)
            {
                Deactivate(TransitionTime);
            }
        }

        private void ModeClicked(Vector2 pos)
        {
            // Each case flips currentMode, swaps which background is visible and updates the
            // label, so the three stay in step.
            switch (currentMode)
            {
                case HelpMode.Controls:
                    currentMode = HelpMode.Help;
                    spriteBGControls.Visible = false;
                    spriteBGHelp.Visible = true;
                    modeText.Text = @"Help";
                    break;
                case HelpMode.Help:
                    currentMode = HelpMode.Controls;
                    spriteBGControls.Visible = true;
                    spriteBGHelp.Visible = false;
                    modeText.Text = @"Controls";
                    break;
            }
        }

        public override void Update()
        {
            base.Update();

            // Action continues, Cancel goes back and Start toggles the mode; only the first one
            // pressed in a frame counts.
            if (Input.ButtonJustDownMapped(Input.ButtonID.Action))
            {
                ForwardClicked(Vector2.Zero);
            }
            else if (Input.ButtonJustDownMapped(Input.ButtonID.Cancel))
            {
                BackClicked(Vector2.Zero);
            }
            else if (Input.ButtonJustDownMapped(Input.ButtonID.Start))
            {
                ModeClicked(Vector2.Zero);
            }
        }

        public override void UpdateTransitionOut(float amount, bool forwards)
        {
            base.UpdateTransitionOut(amount, forwards);

            // Fades out linearly, e.g. amount 0.25 gives 191.
            spriteBGControls.Alpha = (byte)(255 * (1 - amount));
            // The hidden image gets the same alpha so the pair stays in step whichever one is
            // visible.
            spriteBGHelp.Alpha = spriteBGControls.Alpha;
        }

        public override void UpdateTransitionIn(float amount, bool forwards)
        {
            base.UpdateTransitionIn(amount, forwards);

            spriteBGControls.Alpha = (byte)(255 * amount);
            spriteBGHelp.Alpha = spriteBGControls.Alpha;
        }
    }
}
