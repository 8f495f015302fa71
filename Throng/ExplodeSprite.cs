/*
 * Plays a one-shot explosion animation, red or normal depending on the constructor flag, and
 * deactivates itself once the animation has run through once at its speed.
 */
using Microsoft.Xna.Framework.Graphics;
using Arands;
using Arands.Core;
using Arands.GameState;

namespace Throng
{
    public class ExplodeSprite : ThrongQuadAnimComponent
    {
        private Anim animIdle;
        private string charName;
        public bool IsRed;

        public ExplodeSprite()
            : this(false)
        {
        }

        public ExplodeSprite(bool isRed)
            : base()
        {
            IsRed = isRed;
            // The choice is fixed at construction; Initialize loads whichever character path was
            // picked.
            if (IsRed)
                charName = "Props/ExplosionRedChar";
            else
                charName = "Props/ExplosionChar";

            this.drawType = DrawType.AdditiveHalf;
        }

        public override void Initialize()
        {
            base.Initialize();

            character = Engine.Instance.Content.LoadFromData<Character>(charName, true);
            character.ContentPath = charName;
            character.Initialize();
            RegisterTextures();

            animIdle = character.Anims["Idle"];
            character.CurrentAnim = animIdle;
        }

        protected override void OnActivate(GameScreen parentScreen)
        {
            base.OnActivate(parentScreen);
            animIdle.Play();
            // Schedules deactivation after the real playback length, Duration divided by Speed:
            // for example, 1 second at speed 2 deactivates after 0.5 seconds.
            Deactivate(animIdle.Duration / animIdle.Speed);
        }

        public override void Update()
        {
            // Advances the character's animation each frame before the base update runs.
            this.character.Update();
            base.Update();
        }
    }
}
