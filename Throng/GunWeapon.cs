/*
 * Fires pooled projectiles while the holder's fire button is held or, with auto-fire on, while the
 * right stick aims. ApplySettings must come before Initialize, which sets the starting ammo and
 * configures the ProjectileManager. Update then decides each frame whether to shoot, builds a
 * barrel position and impulse, and subtracts the count the manager reports as fired. A FireCount
 * above one fans the shots across the aim direction.
 */
namespace Throng
{
	using System;
	using Arands.Core;
	using Arands.GameState;
	using Arands.Util;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input.Touch;
	using FarseerGames.FarseerPhysics;
	using FarseerGames.FarseerPhysics.Dynamics;

	public class GunWeapon : Weapon
	{
		public GunWeaponSettings Settings;
		public ProjectileManager<Projectile> BulletManager;
		public int MaxBullets = 20;
		
		Vector2 barrelOffset;
		bool isAiming;
		bool hasShot;

		public GunWeapon ()
		{
			Name = "Gun";
			FireButton = PlayerInput.ShootA;
		}

		public override void ApplySettings(ComponentSettings settings)
		{
			base.ApplySettings(settings);
		
			Settings = settings as GunWeaponSettings;
			if (Settings == null)
			{
				throw new ArgumentOutOfRangeException("ApplySettings parameter has incorrect component settings type. Needed GunWeaponSettings, got " + settings.GetType().Name);
			}
		}

		public override void Initialize()
		{
			base.Initialize();

			Ammo = Settings.AmmoInitial;
			
			BulletManager = new ProjectileManager<Projectile>();
			BulletManager.WeaponId = this.WeaponId;
			BulletManager.Screen = this.Screen;
			BulletManager.Holder = this.Holder;
			BulletManager.ApplySettings(Settings);
			BulletManager.Initialize();
			
			barrelOffset = Settings.BarrelOffset;
		}

		public override void Update()
		{
			// With a zero threshold, any right-stick use counts as aiming. Otherwise the stick
			// must pass the threshold to start, and after a shot it keeps aiming while held even
			// if the magnitude dips.
			if (Settings.ControllerFireThreshold == 0) {
				isAiming = TouchTwinStick.UsingRightStick;
			} else {
				isAiming = TouchTwinStick.UsingRightStick && 
					(hasShot || TouchTwinStick.rightStickMagnitude > Settings.ControllerFireThreshold);
			}
			if (!isAiming) {
				hasShot = false;
			}

			if (Holder.IsAlive && CanFire && BulletManager.FireDelay <= 0)
			{
				// An AmmoMax of zero means unlimited ammo, so Ammo is not checked.
				if (Ammo > 0 || Settings.AmmoMax == 0)
				{
					//check aiming
					if (Input.ButtonDownMapped(Holder.MapBtn(FireButton)) || (GameSettings.Instance.Options.AutoFire && isAiming)) {
						if (BulletManager.Cache.Count > 0)
						{
							hasShot = true;
							Vector2 aimDirNorm = Vector2.Normalize(Holder.currentAimDirn);
							//setup the barrel
							if (Holder.character.FlipVertically)
							{
								barrelOffset.Y = -Settings.BarrelOffset.Y;
							}
							else
							{
								barrelOffset.Y = Settings.BarrelOffset.Y;
							}
							// The offset is placed relative to the aim direction, and one frame of
							// the holder's velocity is added so shots start ahead of a moving
							// holder.
							Vector2 barrelPos = Holder.AttachPos + VectorUtils.VectorToUnitBasis(ref aimDirNorm, ref barrelOffset) + Holder.bodyBody.LinearVelocity * Engine.Instance.TimeDelta;

							BulletManager.CollisionGroup = Holder.CollisionGroup;
							
							//create a spread of the shots
							Vector2 spreadVecNorm = new Vector2(aimDirNorm.Y, -aimDirNorm.X);
							Vector2 spreadStart = spreadVecNorm * -0.5f;
							Projectile proj = BulletManager.Cache.Peek();
							// The cache was checked non-empty, so Peek has an item. The holder's
							// momentum is added to each impulse so the shots inherit its motion.
							Vector2 currentMomentum = proj.Settings.Mass * Holder.Velocity;

							if (Settings.FireCount == 1) {
								// normal path

								var thrustAimDir = aimDirNorm * Settings.FireImpulse + currentMomentum;

								var shotsFired = BulletManager.Fire(ref barrelPos, ref thrustAimDir);
								this.Ammo -= shotsFired;

							} else {
								// fire a spread of bullets at once

								for (int i=0; i<Settings.FireCount; ++i) {
									// Offsets run from -0.5 to +0.5 along the perpendicular; with
									// FireCount 3 they are -0.5, 0 and +0.5. The direction is not
									// renormalised, so the outer shots get about 1.118 times the
									// impulse.
									var bulletAimDir = aimDirNorm + spreadStart + spreadVecNorm * ((float)i / (float)(Settings.FireCount-1));
									var thrustAimDir = bulletAimDir * Settings.FireImpulse + currentMomentum;

									var shotsFired = BulletManager.Fire(ref barrelPos, ref thrustAimDir);
									this.Ammo -= shotsFired;
	
									BulletManager.FireDelay = 0f;

									if (Ammo == 0) {
										break;
									}
								}

								BulletManager.FireDelay = Settings.FireInterval;

							}

							if (! String.IsNullOrEmpty(Settings.FiredSound)) {
								Engine.Instance.Audio.Play(Settings.FiredSound);
							}

							// Once limited ammo runs out, the holder is switched to weapon id 0.
							if (this.Ammo <= 0 && Settings.AmmoMax > 0) {
								this.Holder.SetWeaponId(0);
							}

						}

					}

				}

			}

			BulletManager.Update();
		}

	}

	public sealed class ShotgunWeapon : GunWeapon
	{

	}

}
