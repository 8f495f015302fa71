using Microsoft.Xna.Framework;
using System;
using Arands.Core;
using Arands.GameState;

namespace Throng
{
    /// <summary>
    /// This screen is used to fade between two screens.
    /// This screen fades in, and at the maximum it activates the target screen and calls the target screens
    /// callback function.
    /// The target screen then fades out, and the target screen is responsible for deactivating this screen
    /// when the fade out has finished.
    /// </summary>
    public class FadeScreen : GameScreen
    {
        /// <summary>
        /// Name of a registered screen, activated at the midpoint. If it is null or empty, no
        /// screen is activated.
        /// </summary>
        public string ScreenToFadeTo;
        public Action ActionToRunAtMiddle;
        public Action ActionToRunAtEnd;
        /// <summary>
        /// Length of each half of the fade in seconds. OnActivate resets it to 0.35, overwriting
        /// any value set before activation.
        /// </summary>
        public float FadeTimeHalf;

        private Component2DSprite BlackSprite;

        /// <summary>
        /// True while darkening toward black, false while clearing back to transparent.
        /// </summary>
        private bool isFadingIn;
        private float fadeTime;

        public override void Initialize()
        {
            OverlayImageSettings overlayBackground = new OverlayImageSettings();
            overlayBackground.TextureName = @"UI/blackSquare";
            overlayBackground.Size = new Vector2(16f / 9, 1f);
            overlayBackground.Visible = true;
            BlackSprite = overlayBackground.CreateComponent(this) as Component2DSprite;
            // The screen starts fully transparent so activation does not flash black.
            BlackSprite.Alpha = 0;
            this.AddComponent(BlackSprite);

            base.Initialize();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            isFadingIn = true;
            fadeTime = 0;
            // The screen underneath stays drawn during the fade-in so the black overlays it, but
            // it does not update.
            PassDraw = true;
            PassUpdate = false;
            BlackSprite.Alpha = 0;
            FadeTimeHalf = 0.35f;
        }

        /// <summary>
        /// Jumps straight to the fully black, fading-out half without activating ScreenToFadeTo or
        /// running ActionToRunAtMiddle.
        /// </summary>
        public void AdvanceToFadeOut()
        {
            isFadingIn = false;
            fadeTime = 0;
            BlackSprite.Alpha = 255;
            PassUpdate = true;
        }

        public override void Update()
        {
            base.Update();
            // don't count extra time in the update (it could be really jerky because we load and unload levels...)
            fadeTime += Math.Min(Engine.Instance.TimeDelta, 1f / 30f);

            if (isFadingIn)
            {
                if (fadeTime > FadeTimeHalf)
                {
                    BlackSprite.Alpha = 255;
                    isFadingIn = false;
                    fadeTime = 0;
                    // From the midpoint on, updates pass through so the newly activated target
                    // screen runs underneath the fade-out.
                    PassUpdate = true;

                    if (!String.IsNullOrEmpty(ScreenToFadeTo))
                    {
                        Engine.Instance.GameScreens.GetScreen<GameScreen>(ScreenToFadeTo).Activate();
                    }

                    if (ActionToRunAtMiddle != null)
                    {
                        // The action is cleared after running, so it fires once per assignment
                        // even if the fade is reused.
                        ActionToRunAtMiddle();
                        ActionToRunAtMiddle = null;
                    }
                }
                else
                {
                    float d = (fadeTime / FadeTimeHalf);
                    // d stays in 0..1 here because fadeTime has not passed FadeTimeHalf. At
                    // fadeTime 0.175 of 0.35, alpha is 127.
                    BlackSprite.Alpha = (byte)(255 * d);
                }
            }
            else
            {
                if (fadeTime > FadeTimeHalf)
                {
                    BlackSprite.Alpha = 0;
                    // The screen deactivates before ActionToRunAtEnd runs, so the action sees the
                    // fade already gone.
                    Deactivate();

                    if (ActionToRunAtEnd != null)
                    {
                        ActionToRunAtEnd();
                        ActionToRunAtEnd = null;
                    }
                }
                else
                {
                    float d = (fadeTime / FadeTimeHalf);
                    // This is the fade-in ramp mirrored. At d = 0.25, alpha is 255 - 63 = 192.
                    BlackSprite.Alpha = (byte)(255 - (int)(255 * d));
                }
            }
        }
    }
}
