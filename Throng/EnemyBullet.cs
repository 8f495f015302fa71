/*
 * A pooled enemy projectile. Initialize loads its character, physics object and optional trail
 * once. Fire places and launches it, adds the physics to the simulation and activates it. Update
 * copies the body transform into the drawn transform and expires the bullet after Settings.MaxLife
 * seconds. Expire removes the physics and either explodes a bomb or plays the splat. OnDeactivate
 * then returns the bullet to the screen pool for its BulletType.
 */
using System;
using Microsoft.Xna.Framework;
using Arands.Core;
using FarseerGames.FarseerPhysics.Collisions;
using Arands.Physics;

namespace Throng
{
	public class EnemyBullet : ThrongQuadAnimComponent
	{
		public EnemyBulletSettings Settings;
		public ThrongEntity FiredBy;
		
		/// <summary>
		/// Z used for the drawn position. The trail emitter uses Z 0 instead.
		/// </summary>
		float depth = -0.1f;
		
		Anim animIdle;
		Anim animSplat;
		
		PhysicsObject physics;
		FarseerGames.FarseerPhysics.Dynamics.Body body;
		
		bool isAlive;
		double dieTime;
		
		ComponentParticleEmitter TrailParticles;
		
		public override void ApplySettings(ComponentSettings settings)
		{
			base.ApplySettings(settings);
			Settings = settings as EnemyBulletSettings;
		}
		
		/// <summary>
		/// Needs Initialize to have run so that physics and animIdle exist. The impulse is applied
		/// directly to the body at pos.
		/// </summary>
		public void Fire(ref Vector2 pos, ref Vector2 impulse, ThrongEntity firedBy)
		{
			FiredBy = firedBy;
			
			FarseerGames.FarseerPhysics.Dynamics.Body b = physics.Elements[0].Body;
			
			b.Position = pos;
			b.ApplyImpulse(ref impulse);
			
			dieTime = Screen.TotalTimeInLevel + Settings.MaxLife;
			
			Position = new Vector3(pos, depth);
			
			if (Settings.BulletType == EnemyBulletType.Bomb)
			{
				// A bomb gets a random angle in [0, 2π) and a spin in [-0.5, 0.5). Other types
				// face away from the impulse; an impulse of (1, 0) gives an angle of π.
				Rotation = new Vector3(0, 0, (float)(Screen.Rand.NextDouble() * Math.PI * 2.0));
				
				physics.Elements[0].Body.AngularVelocity = (float)Screen.Rand.NextDouble() - 0.5f;
			}
			else
				Rotation = new Vector3(0, 0, (float)Math.Atan2(-impulse.Y, -impulse.X));
			
			this.character.CurrentAnim = animIdle;
			animIdle.Play();
			
			// Physics joins the simulation on each Fire and leaves it in Expire, so a pooled
			// bullet is simulated only while alive.
			physics.AddTo(Screen.PhysicsSim2D);
			
			isAlive = true;

			this.Activate(Screen);
			
			
			if (TrailParticles != null)
			{
				TrailParticles.Position = new Vector3(pos, 0);
				TrailParticles.Activate(Screen);
			}
		}
		
		public override void Initialize()
		{
			base.Initialize();
			
			character = Engine.Instance.Content.LoadFromData<Character>(Settings.CharName, true);
            character.ContentPath = Settings.CharName;
			character.Initialize();
			
			RegisterTextures();
			
			// The physics object is created at the origin. Fire moves it to the launch point.
			physics = character.PhysicsSettings.CreateObject(Vector2.Zero);
            
			physics.Elements[0].Geoms[0].OnCollision = OnProjectileCollision;
			
			body = physics.Elements[0].Body;
			
			//manually grab anims
			character.Anims.TryGetValue("Idle", out animIdle);
			character.Anims.TryGetValue("Splat", out animSplat);

			if (Settings.TrailParticles != null)
			{
				ParticleEmitterSettings s = new ParticleEmitterSettings(Settings.TrailParticles);
				s.Scale = new Vector3(2f, 2f, 0.2f);
				s.UseScaleAsRegion = true;
				TrailParticles = s.CreateComponent(ParentScreen) as ComponentParticleEmitter;
			
				TrailParticles.ParentScreen = ParentScreen;
				TrailParticles.Initialize();
			}
		}
		
		public override void Update()
		{
			if (isAlive)
			{
				// Writes the backing fields directly, so the dirty flags must be set by hand for
				// the transform to rebuild.
				position = new Vector3(body.Position, depth);
				transformDirty = true;
				
				if (Settings.BulletType == EnemyBulletType.Bomb)
					rotation = new Vector3(0, 0, physics.Elements[0].Body.Rotation);
				else
					rotation = new Vector3(0, 0, (float)Math.Atan2(-body.LinearVelocity.Y, -body.LinearVelocity.X));
				
				rotationDirty = true;
				
				// A bullet that never hits anything expires once the level time passes dieTime.
				if (Screen.TotalTimeInLevel > dieTime)
				{
					
					Expire();
					
				}
			}
			
			character.Update();
			base.Update();
			
		
			
			if (TrailParticles != null)
			{
				// The trail keeps following the body after expiry, until OnDeactivate switches it
				// off.
				TrailParticles.Position = new Vector3(body.Position, 0);
			}
			
			
			
		}
		
		bool OnProjectileCollision(Geom geometry1, Geom geometry2, ContactList contactList)
		{
			Player playerHit = geometry2.Tag as Player;
			
			// A non-bouncing bullet expires on any contact. A bouncing one expires only when it
			// touches a player.
			if (!Settings.CanBounce || playerHit != null)
			{
				Expire();
			}
			
			if (playerHit != null)
			{
				playerHit.DoDamage(Settings.Damage, this.FiredBy);
			}
			
			// Returning true lets every contact resolve, including the one that expired the
			// bullet.
			return true;
		}
		
		private void Expire()
		{
			// A bullet that already expired in this step (a second contact) does nothing more.
			if (!isAlive)
				return;
			
			if (Settings.BulletType == EnemyBulletType.Bomb)
			{
				//random pickup
                if (Screen.Rand.Next(100) < 20)
				{
                    // There is a 20% chance of a pickup. Rand.Next() is non-negative, so the
                    // modulo gives a type in [0, Pickups.Count).
                    int type = Screen.Rand.Next() % Screen.LevelSettings.Pickups.Count;

                    Screen.SpawnPickup((PickupType)type,
						new Vector3(physics.Elements[0].Body.position, 0));
				}
				
				// The explosion is credited to FiredBy, just as direct hits are in
				// OnProjectileCollision.
				Screen.DoExplosion(FiredBy, -1, physics.Elements[0].Body.Position, 8f,
					Settings.Damage, "bomb_explosion", true, true);
				this.Deactivate();
			}
			else
			{
				Rotation = new Vector3(0, 0, (float)Screen.Rand.NextDouble() * MathHelper.TwoPi);
				character.CurrentAnim = animSplat;
                animSplat.Play();
                // Deactivation waits for the splat's duration so the anim can finish.
                this.Deactivate(animSplat.Duration);
			}
			
			
            physics.RemoveFrom(Screen.PhysicsSim2D);
			
            isAlive = false;
		}
		
		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			
			// The pool list is chosen by the BulletType enum value used as an index.
			Screen.EnemyBulletPool[(int)Settings.BulletType].Insert(this);
			
			if (TrailParticles != null)
			{
				TrailParticles.EmitEnabled = false;
				// The trail stops emitting but lives half a second past its system duration so
				// existing particles can fade.
				TrailParticles.Deactivate(TrailParticles.system.Settings.Duration + 0.5f);
			}
		}
		
	}
}
