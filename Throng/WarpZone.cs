/// Contains a portal to another level, hidden multiple continues style.

namespace Throng
{
    using Arands.Core;
    using FarseerGames.FarseerPhysics.Dynamics;
    using FarseerGames.FarseerPhysics.Factories;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using FarseerGames.FarseerPhysics.Collisions;
    
    /// <summary>
    /// A trigger that also shows warp particles and a warp distortion at its position while it is
    /// active.
    /// </summary>
    public class WarpZone : Trigger
    {
        private ComponentParticleEmitter warpEmitter;
        private LevelScreen.WarpSpriteDistorter warpSprite;

        public override void Initialize()
        {
            base.Initialize();

            // The emitter is built once here and reused on every activation.
            ParticleEmitterSettings settings = new ParticleEmitterSettings("Particles/WarpZone");
            warpEmitter = (ComponentParticleEmitter) settings.CreateComponent(ParentScreen);
            warpEmitter.Initialize();
        }

        protected override void OnActivate(Arands.GameState.GameScreen parentScreen)
        {
            base.OnActivate(parentScreen);

            // Add a warp distortion around us.
            Vector3 position = new Vector3(geom.Position, 0);
            warpEmitter.Position = position;
            warpEmitter.Activate(ParentScreen);
            // The returned distorter is kept so that OnDeactivate can shorten its life.
            warpSprite = screen.ActivateWarpDistortion(position, new Vector2(2, 2), 99999, true);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            // The emitter system's own Duration is passed as the deactivation delay.
            warpEmitter.Deactivate(warpEmitter.system.Settings.Duration);
            // Replaces the life given at activation, so the distortion ends after 2 more units of
            // time.
            warpSprite.LifeLeft = 2;
        }
    }
}
