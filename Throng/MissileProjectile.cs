/*
 * Implements a thrust-driven projectile. Each Update pushes its body with the constant Force that
 * the firing weapon set. Every deactivation, whether from a hit, a contact or expiry, detonates a
 * blast at the body's position before the base class returns the missile to the pool. A sound cue
 * stored on the missile is stopped when its flight ends.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using Arands;
using Arands.Core;
using Arands.GameState;

namespace Throng
{
    public sealed class MissileProjectile : Projectile
    {
        public MissileProjectileSettings Settings;
        public Vector2 Force;
        public Cue SoundCue;
        ComponentParticleEmitter distortEmitter;

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);

            Settings = settings as MissileProjectileSettings;
            if (Settings == null)
            {
                throw new ArgumentOutOfRangeException("ApplySettings parameter has incorrect component settings type. Needed "
                    + typeof(MissileProjectileSettings).Name + ", got " + settings.GetType().Name);
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void OnDeactivate()
        {
            // Runs regardless of doExplosion, so running out of life also detonates; the hit stats
            // rise once per blast that catches anything.
            int numHit = Screen.DoExplosion(Manager.Holder, Manager.WeaponId, body.Position, Settings.BlastRadius, Settings.Damage, Settings.ExplodeSound, true, false);
            if (numHit > 0)
            {
                Manager.Holder.Stats.AllWeapons.Hits++;
                Manager.Holder.Stats.Weapons[Manager.WeaponId].Hits++;
            }

            // Stops and drops the cue so a pooled missile does not carry its sound into its next
            // flight.
            if (SoundCue != null)
            {
                if (SoundCue.IsPlaying)
                    SoundCue.Stop(AudioStopOptions.Immediate);
                SoundCue = null;
            }
            
            base.OnDeactivate();

            if (distortEmitter != null)
            {
                distortEmitter.Position = new Vector3(body.Position, 0.0f);
                distortEmitter.Activate((GameScreen)null);
                distortEmitter.EmitBurstTime = 0.5f;
                distortEmitter.Deactivate(1.1f);
                Screen.AddParticleDistorter(distortEmitter);
            }
        }

        public override void Update()
        {
            base.Update();
            // Applied every frame after the base update, which gives constant thrust along the
            // firing direction.
            body.ApplyForce(Force);
        }
    }
}
