/*
 * Pools projectiles for one weapon. The generic manager pre-creates a fixed number of projectiles
 * and hands them out through Fetch or Fire once the fire delay has run out. Each projectile comes
 * back when it deactivates and calls ProjectileAvailable. The non-generic base carries the holder,
 * weapon id, collision group and delay that projectiles read through IProjectileManager.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Arands.Core;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Arands.Util;

namespace Throng
{
    public class ProjectileManager : ThrongLevelComponent, IProjectileManager
    {
        public float FireDelay { get; set; }

        public int CollisionGroup { get; set; }
        public int WeaponId { get; set; }
        public Player Holder { get; set; }


        public ProjectileManager() : base() { }

        /// <summary>
        /// Does nothing here; the generic manager overrides it to refill its pool.
        /// </summary>
        public virtual void ProjectileAvailable(IProjectile projectile)
        {}
    }

    public class ProjectileManager<T> : ProjectileManager where T : ThrongLevelComponent, IProjectile, new()
    {
        public Queue<T> Cache = new Queue<T>();

        public ProjectileManagerSettings Settings;

        public ProjectileManager() : base() { }

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);

            Settings = settings as ProjectileManagerSettings;
            if (Settings == null)
            {
                throw new ArgumentOutOfRangeException("ApplySettings parameter has incorrect component settings type. Needed "
                    + typeof(ProjectileManagerSettings).Name + ", got " + settings.GetType().Name);
            }
        }

        public override void ProjectileAvailable(IProjectile projectile)
        {
            // Throws InvalidCastException if the projectile is not a T.
            Cache.Enqueue((T)projectile);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Emptied first so that reinitialising replaces the pool instead of adding to it.
            Cache.Clear();
            for (int i = 0; i < Settings.TotalActiveCount; i++)
            {
                T projectile = (T)Settings.ProjectileSettings.CreateComponent(ParentScreen);
                // Manager and Screen are set before the projectile initializes, because
                // Projectile.Initialize reads Manager.Holder; the manager's Holder must therefore
                // already be set.
                projectile.Manager = this;
                projectile.Screen = Screen;
                projectile.Initialize();
                Cache.Enqueue(projectile);
            }
        }

        public T Fetch()
        {
            // Returns null when the pool is empty or the delay has not yet run out.
            if (Cache.Count > 0 && FireDelay <= 0f)
            {
                return Cache.Dequeue();
            }
            return default(T);
        }

        public int Fire(ref Vector2 initialPos,ref Vector2 initialImpulse)
        {
            T proj = Fetch();
            if (proj != null)
            {
                proj.Fire(ref initialPos, ref initialImpulse);
                // Returns 1 for a shot and 0 otherwise; a shot restarts the delay at FireInterval.
                FireDelay = Settings.FireInterval;
                return 1;
            }
            return 0;
        }

        public override void Update()
        {
            if (FireDelay > 0f)
            {
                // The delay may drop below zero, and every check treats zero or less as ready.
                FireDelay -= Engine.Instance.TimeDelta;
            }
        }
    }
}
