/*
 * Plays the hit flash animation once at 1.5 times speed and then deactivates itself; Projectile
 * positions and activates one of these when a BallsPlayer is struck.
 */
using Microsoft.Xna.Framework.Graphics;
using Arands;
using Arands.Core;
using Arands.GameState;

namespace Throng
{
    public class HitSprite : ThrongQuadAnimComponent
    {
        private Anim animIdle;
        private string charName = "Props/HitChar";

        public HitSprite()
            : base()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            character = Engine.Instance.Content.LoadFromData<Character>(charName, true);
            character.ContentPath = charName;
            character.Initialize();
            RegisterTextures();

            animIdle = character.Anims["Idle"];
            // Set once here and kept across activations; OnActivate divides by it, so a 0.6 second
            // animation lasts 0.4 seconds.
            animIdle.Speed = 1.5f;
            character.CurrentAnim = animIdle;
        }

        protected override void OnActivate(GameScreen parentScreen)
        {
            base.OnActivate(parentScreen);
            animIdle.Play();
            Deactivate(animIdle.Duration / animIdle.Speed);
        }

        public override void Update()
        {
            this.character.Update();
            base.Update();
        }
    }
}
