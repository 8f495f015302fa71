/*
 * Gives a piece of debris its particle trails for the time it lives. On activation it spawns one
 * emitter per configured particle type and schedules its own deactivation after Settings.Life.
 * Each update moves those emitters to the debris position. On deactivation it stops the emitters
 * and lets their particles finish.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Arands.Core;
using Arands.GameState;

namespace Throng
{
    public class Debris : ThrongQuadComponent
    {
        public DebrisSettings Settings;

        public List<Debris> ParentList;

        public List<ComponentParticleEmitter> TrailEmitters = new List<ComponentParticleEmitter>(2);

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            // The settings must be a DebrisSettings. Any other type leaves Settings null and
            // throws, so the later reads of TrailParticles and Life never meet a null.
            Settings = settings as DebrisSettings;
            if (Settings == null) { throw new Exception("Invalid content settings type"); }
        }

        public override void Update()
        {
            base.Update();
            if (IsActivated)
            {
                foreach (ComponentParticleEmitter pe in TrailEmitters)
                {
                    pe.Position = position;
                }
            }
        }

        protected override void OnActivate(GameScreen parentScreen)
        {
            base.OnActivate(parentScreen);

            LevelParticles pe;
            foreach (ParticleType pt in Settings.TrailParticles)
            {
                // Emitters start at the physics body position with zero velocity. A null result
                // means nothing was spawned for that type, and it is skipped.
                pe = screen.SpawnParticles(pt, new Vector3(Physics.Body.Position, 0), Vector2.Zero, 0);
                if (pe != null)
                {
                    pe.EnableEmitter(true);
                    TrailEmitters.Add(pe);
                }
            }

            Deactivate(Settings.Life);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            foreach (ComponentParticleEmitter pe in TrailEmitters)
            {
                pe.EmitEnabled = false;
                // The emitters stop emitting but stay alive for one system duration plus 0.1 s, so
                // particles already out can fade. Clearing the list lets a reactivation start with
                // a fresh set.
                pe.Deactivate(pe.system.Settings.Duration + 0.1f);
            }
            TrailEmitters.Clear();
        }

        public override void Draw()
        {
            base.Draw();
        }
    }
}
