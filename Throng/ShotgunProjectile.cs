/*
 * Models a shotgun blast, drawn as a growing pellet model whose damage falls with age and is
 * shared across everything it hits. Initialize wires two geoms on the same body: the main one
 * damages entities, and a smaller one deactivates the blast on touching Cat1 geometry. OnActivate
 * resets counters and scale and adds the small geom to the simulation. OnDeactivate removes it and
 * records at most one hit in the holder's stats.
 */
namespace Throng
{
	using System;
	using Arands.Core;
	using Arands.GameState;
	using Microsoft.Xna.Framework;
	using FarseerGames.FarseerPhysics;
	using FarseerGames.FarseerPhysics.Dynamics;
	using FarseerGames.FarseerPhysics.Collisions;
	using FarseerGames.FarseerPhysics.Factories;

	public sealed class ShotgunProjectile : Projectile
	{
		Character charPellets;
		Geom geomDeactivate;
		float aliveTime;
		float damageDone;
		int hits;
		float incScale = 5;
		Vector2 initialScale;
		Vector3 lastKillPos;
		
		public Matrix[] AbsoluteTransforms = new Matrix[2];
		
		public override void Initialize()
		{
			base.Initialize();
			
			geom.OnCollision = new CollisionEventHandler(ShotgunCollision);
			
			// This geom is a fifth of the projectile radius and collides only with Cat1.
			geomDeactivate = GeomFactory.Instance.CreateCircleGeom(body, Settings.Radius * 0.2f, Settings.NumVerts);
			geomDeactivate.CollisionCategories = CollisionCategory.Cat3;
			geomDeactivate.CollidesWith = CollisionCategory.Cat1;
			geomDeactivate.CollisionGroup = Manager.Holder.CollisionGroup;
			geomDeactivate.RestitutionCoefficient = Settings.Bounciness;
			geomDeactivate.FrictionCoefficient = Settings.Friction;
			geomDeactivate.OnCollision = new CollisionEventHandler(ShotgunTerrainCollision);

			charPellets = Engine.Instance.Content.LoadFromData<Character>("Props/ShotgunChar", true);
			charPellets.ParentScreen = this.ParentScreen;
			charPellets.ContentPath = "Props/ShotgunChar";
			charPellets.Initialize();
			charPellets.RegisterTextures(this.DrawType);

			initialScale = charPellets.Bones[1].Scale;
			// Disabling the scale channel keeps the Idle animation from overwriting the growth set
			// in Update.
			charPellets.Anims["Idle"].GetChannel<AnimationChannelScale>(charPellets.Bones[1]).IsDisabled = true;
		}

		protected override void OnActivate(GameScreen parentScreen)
		{
			base.OnActivate(parentScreen);
			charPellets.SetAnim("Idle");
			charPellets.CurrentAnim.Time = 0;
			charPellets.CurrentAnim.Play();
			damageDone = 0;
			hits = 0;
			
			screen.PhysicsSim2D.Add(geomDeactivate);
			
			aliveTime = 0f;
			charPellets.Bones[1].Scale = initialScale;
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			
			screen.PhysicsSim2D.Remove(geomDeactivate);
			
			// One hit is counted per blast, however many entities it struck.
			if (hits > 0) {
				Manager.Holder.Stats.AllWeapons.Hits ++;
				Manager.Holder.Stats.Weapons[Manager.WeaponId].Hits ++;
			}

		}

		public override void Update()
		{
			base.Update();
			
			aliveTime += Engine.Instance.TimeDelta;
	
			Position = new Vector3(body.Position, position.Z);
			// Scale grows by five times the initial scale per second, so after 0.2 s it is double.
			charPellets.Bones[1].Scale = initialScale + initialScale * incScale * aliveTime;
			charPellets.Update();
		}

		public bool ShotgunTerrainCollision(Geom geom1, Geom geom2, ContactList contacts)
		{
			// Contact with Cat1 geometry ends the blast.
			if (((geom2.CollisionCategories & CollisionCategory.Cat1) != 0))
			{
				Deactivate();
			
				return false;
			}

			return true;
		}
		
		public bool ShotgunCollision(Geom geom1, Geom geom2, ContactList contacts)
		{
			if ((geom1.CollisionCategories & geom2.CollidesWith) == CollisionCategory.None)
			{
				return false;
			}
			
			// Damage is a budget: whatever earlier hits dealt is taken off Settings.Damage.
			float damageAmount = Settings.Damage - damageDone;
			if (geom2.Tag is ThrongEntity && IsActivated && !Settings.Explode && damageAmount > 0)
			{
				var entity = geom2.Tag as ThrongEntity;
				bool isEnemy = entity is EnemyShip;
				bool isPlayer = (entity is Player);
				if (entity.IsAlive)
				{
					//calc damage
					hits ++;
					float pelletDamage = 0f;
					if (isEnemy || isPlayer) {
						// Ships and players take 30% of the remaining budget, scaled down with
						// age. For example, with Damage 10, none dealt, MaxLife 1 and aliveTime
						// 0.4, the hit is 10 × 0.3 × 0.8 = 2.4, or 8 for other entities. Either is
						// capped at the entity's hit points.
						pelletDamage = Math.Min(entity.HitPoints, damageAmount * 0.3f * (Settings.MaxLife - aliveTime * 0.5f) / Settings.MaxLife);
					} else {
						pelletDamage = Math.Min(entity.HitPoints, damageAmount * (Settings.MaxLife - aliveTime * 0.5f) / Settings.MaxLife);
					}
					damageDone += pelletDamage;
					var killPos = entity.PhysicsObject.Elements[0].Body.Position;
					//do the damage and packup if killed
					if (entity.DoDamage(pelletDamage, Manager.Holder)) {
						if (isEnemy || isPlayer) {
							Manager.Holder.RegisterKillMajor(Manager.WeaponId, killPos, pelletDamage);
						} else {
							Manager.Holder.RegisterKillMinor(Manager.WeaponId, killPos, pelletDamage);
						}
						lastKillPos = position;
					}
					enemyCollisionCount ++;
					
					// Ships and players stop the blast at once; other entities are passed through
					// until EnemyCollisions is reached.
					if (enemyCollisionCount >= Settings.EnemyCollisions || isEnemy || isPlayer) {
						Deactivate();
					}
					
					if (isPlayer) {
						var player = entity as BallsPlayer;
						player.hitSprite.Position = new Vector3(contacts[0].Position, 0.2f);
						player.hitSprite.Activate(this.Screen);

						//spawn particles
						if (!player.IsInvulnerable) {
							// Unless the player is invulnerable, blood is sprayed in two
							// directions, each half a perpendicular off the blast's velocity.
							Vector2 cross = new Vector2(body.LinearVelocity.Y * 0.5f, -body.LinearVelocity.X * 0.5f);
							screen.SpawnParticles(ParticleType.Blood, new Vector3(contacts[0].Position, 0.2f), (body.LinearVelocity + cross) * 0.4f, 0.2f);
							screen.SpawnParticles(ParticleType.Blood, new Vector3(contacts[0].Position, 0.2f), (body.LinearVelocity - cross) * 0.4f, 0.2f);
						}
					}
				}
			}
			
			return false;//don't reset the velocity
		}
		
		public override void Draw()
		{
			//draw the shotgun pellet
			charPellets.MatrixWorld = this.MatrixWorld;

			// The transform buffer is resized whenever the pellet model's bone count differs.
			if (AbsoluteTransforms.Length != charPellets.Bones.Count)
			{
				AbsoluteTransforms = new Matrix[charPellets.Bones.Count];
			}
			charPellets.CopyAbsoluteTransformsTo(AbsoluteTransforms);

			foreach (TexturedQuad quad in charPellets.Quads)
			{
				this.screen.GetBatch(drawType).AddGeometry(quad.Verts, quad.Texture, AbsoluteTransforms[quad.BoneIndex]);
			}
		}
	}
}
