/*
 * Particle emitters used inside levels. LevelParticles keeps its settings as
 * ParticlesInLevelSettings. TrackingParticleEmitter moves each frame towards a followed object or
 * a fixed point, then stops emitting and deactivates once it is within half a unit of it.
 */
using Microsoft.Xna.Framework;
using Arands.Core;

namespace Throng
{
    public class LevelParticles : ComponentParticleEmitter
    {
        public ParticlesInLevelSettings Settings;
        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);

            // The as cast yields null when the settings are of another type, which leaves Settings
            // null.
            Settings = settings as ParticlesInLevelSettings;
        }


        public override void Update()
        {
            base.Update();
        }
    }

    public class TrackingParticleEmitter : LevelParticles
    {
        /// <summary>
        /// When Target is null the emitter heads for TargetPos instead.
        /// </summary>
        public IDrawable3D Target;
        public Vector3 TargetPos;
        /// <summary>
        /// Units per second: with a 1/60 second frame each step is 15/60 = 0.25 units, which is
        /// inside the 0.5 arrival radius.
        /// </summary>
        public float TrackRate = 15;

        protected override void OnActivate(Arands.GameState.GameScreen parentScreen)
        {
            base.OnActivate(parentScreen);
            EmitEnabled = true;
        }

        public override void Update()
        {
            Vector3 delta;
            if (Target == null) delta = TargetPos - Position;
            else delta = Target.Position - Position;

            float len = delta.Length();

            // Arrival is handled once: EmitEnabled turns false here, so later frames skip this
            // block, and Deactivate is given the system's Duration.
            if (EmitEnabled && len < 0.5f)
            {
                EmitEnabled = false;
                Deactivate(system.Settings.Duration);
            }

            // On the target itself there is no direction, so the emitter stays where it is.
            if (len > 0)
                delta /= len;
            Position += TrackRate * Engine.Instance.TimeDelta * delta;

            base.Update();
        }
    }
}
