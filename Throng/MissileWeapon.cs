/*
 * Fires missiles from a pooled manager on a twin-stick release. The shot goes in the direction the
 * right stick held on the previous frame, once the stick has returned to centre. Each shot spends
 * one ammo, and the holder is switched to weapon 0 when ammo runs out. Holder must be set before
 * Initialize, which builds the manager from this weapon's settings.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using Arands;
using Arands.GameState;
using Arands.Core;

namespace Throng
{
    public sealed class MissileWeapon : Weapon
    {
        public GunWeaponSettings Settings;

        internal ProjectileManager<MissileProjectile> missileManager;
        private Vector2 barrelOffset;
        private Vector2 dir;
        /// <summary>
        /// The right stick direction from the previous Update, compared with the current frame to
        /// detect a release.
        /// </summary>
        private Vector2 lastDirn;

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);

            Settings = settings as GunWeaponSettings;
            if (Settings == null)
            {
                throw new ArgumentOutOfRangeException("ApplySettings parameter has incorrect component settings type. Needed "
                    + typeof(GunWeaponSettings).Name + ", got " + settings.GetType().Name);
            }
        }

        public override void Initialize()
        {
            FireButton = PlayerInput.ShootA;
            CanFire = false;

            Ammo = Settings.AmmoInitial;

            missileManager = new ProjectileManager<MissileProjectile>();
            missileManager.WeaponId = WeaponId;
            // The gun settings are passed on unchanged, so they must also be
            // ProjectileManagerSettings, or this call throws.
            missileManager.ApplySettings(Settings);
            missileManager.Screen = this.Holder.Screen;
            missileManager.Holder = Holder;
            missileManager.Initialize();

            base.Initialize();

            this.barrelOffset = Settings.BarrelOffset;
        }

        public override void Update()
        {
            // Every condition must hold: the holder is alive, the pool is not empty, the delay has
            // run out, ammo remains, the stick is centred now and it was pushed past the threshold
            // one frame ago.
            if (Holder.IsAlive
                && CanFire
                && missileManager.Cache.Count > 0
                && missileManager.FireDelay <= 0f
                && Ammo > 0
                && TouchTwinStick.rightStickDirection == Vector2.Zero
                && lastDirn.Length() > Settings.ControllerFireThreshold)
            {
                dir = Vector2.Normalize(lastDirn);
                // Mirrors the barrel's sideways offset when the character is flipped.
                if (Holder.character.FlipVertically)
                    barrelOffset.Y = -Settings.BarrelOffset.Y;
                else
                    barrelOffset.Y = Settings.BarrelOffset.Y;
                // The barrel offset is rotated into the aim direction, and one frame of the
                // holder's travel is added so the missile starts where the holder will be.
                Vector2 initialPos = Holder.AttachPos + VectorUtils.VectorToUnitBasis(ref dir, ref barrelOffset) + Holder.bodyBody.LinearVelocity * Engine.Instance.TimeDelta;

                missileManager.CollisionGroup = Holder.CollisionGroup;
                MissileProjectile missile = missileManager.Cache.Dequeue();
                Ammo -= 1;

                // Heavier missiles and faster holders get more launch impulse: FireImpulse 10,
                // Mass 0.5 and speed 4 give 12 along dir.
                Vector2 initialImpulse = dir * (Settings.FireImpulse + missile.Settings.Mass * Holder.Velocity.Length());

                missile.Force =  dir * missile.Settings.ThrustForce;

                missile.Fire(ref initialPos, ref initialImpulse);
                if (!String.IsNullOrEmpty(Settings.FiredSound))
                    missile.SoundCue = Engine.Instance.Audio.Play(Settings.FiredSound,true);

                if (Ammo <= 0)
                {
                    Holder.SetWeaponId(0);
                }
            }

            lastDirn = TouchTwinStick.rightStickDirection;
            // Stored after the check so the next frame compares against this one; the manager's
            // update counts down its fire delay.
            missileManager.Update();
        }
    }
}
