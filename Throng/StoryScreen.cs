/*
 * Shows a story image as a full-screen layer. The background sprite eases from a zoomed and offset
 * start toward its authored offset and scale. A tap plays the optional sound, deactivates the
 * screen, and then activates nextScreen. Cancel sets exitingStory and navigates back, so
 * OnDeactivate instead reactivates the screen below it. The animation restarts on every
 * activation.
 */
using Arands.GameState;
using Microsoft.Xna.Framework;
using Arands.Core;
using Microsoft.Xna.Framework.Graphics;

namespace Throng
{
    public class StoryScreen : GameScreen
    {
        Component2DSprite background;
        float animTime;

        Vector2 startPos;
        Vector2 endPos;
        Vector2 startScale;
        Vector2 endScale;

        Vector2 initPos;
        float initScale;

        string playSfx;

        string nextScreen;

        /// <summary>
        /// initPos and initScale are applied relative to the layout's own background values in
        /// Initialize.
        /// </summary>
        public StoryScreen(string objectSettingsFile, Vector2 initPos, float initScale, 
            string nextScreen, string playSfx = null)
        {
            this.initPos = initPos;
            this.initScale = initScale;

            this.playSfx = playSfx;

            this.nextScreen = nextScreen;


            PassDraw = false;
            PassUpdate = false;

            ObjectSettingsFile = objectSettingsFile;
        }

        public override void Initialize()
        {
            base.Initialize();

            background = Get<Component2DSprite>("Background");

            endPos = background.Offset;
            endScale = background.Scale;

            // Example: endScale (1,1) and initScale 2 give startScale (2,2). initPos (0.1,0) is
            // also scaled, giving startPos = endPos + (0.2,0).
            startScale = endScale * initScale;

            startPos = endPos + initPos*initScale;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            animTime = 0;

            background.Scale = startScale;
            background.Offset = startPos;

            exitingStory = false;
        }

        bool exitingStory;

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            // A tap leaves exitingStory false, so nextScreen opens. After Cancel, or with no
            // nextScreen, the second-to-last active state is reactivated, but only when at least
            // two are active.
            if (!exitingStory && !string.IsNullOrEmpty(nextScreen))
                Engine.Instance.GameScreens[nextScreen].Activate();
            else
            {
                int count = Engine.Instance.GameScreens.ActiveStates.Count;
                if (count > 1)
                    Engine.Instance.GameScreens.ActiveStates[count - 2].Activate();
            }
        }

        public override void Update()
        {
            if (TouchTwinStick.JustTapped)
            {
                if (!string.IsNullOrEmpty(playSfx))
                    Engine.Instance.Audio.Play(playSfx);

                Deactivate(0.2f);
            }

            if (Input.ButtonJustDownMapped(Input.ButtonID.Cancel))
            {
                exitingStory = true;
                NavigateBack();
            }

            animTime += Engine.Instance.TimeDelta;

            // anim is 0 at t=0, 0.5 at t=1 and 0.9 at t=9. It approaches 1 but never reaches it,
            // so the background keeps slowing without settling exactly on endPos and endScale.
            float anim = 1 - 1 / (animTime + 1);

            background.Scale = Vector2.Lerp(startScale, endScale, anim);
            background.Offset = Vector2.Lerp(startPos, endPos, anim);

            base.Update();
        }

        public override void Draw()
        {
            // Draws with its own batch, back-to-front sorting and non-premultiplied blending.
            // Invisible components are skipped.
            Engine.Instance.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null,
                GameScreen.RasterizerState);

            // draw all visible components
            foreach (IDrawable2D component in drawable2D)
            {
                if (!component.Visible) continue;

                component.Draw();
            }

            Engine.Instance.SpriteBatch.End();
        }
    }
}
