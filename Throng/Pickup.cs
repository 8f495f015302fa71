/*
 * Collectible item that appears in a level, applies an effect to a BallsPlayer that touches it,
 * and removes itself once taken or once its lasting time runs out. Collision handling decides
 * whether the player accepts the item; when it does, a sound plays and deactivation is delayed for
 * the "PickedUp" animation when one exists. The timeout in Update does the same with the "Remove"
 * animation. A particle emitter is created in Initialize, started in OnActivate and stopped in
 * OnDeactivate.
 */
using System;
using FarseerGames.FarseerPhysics.Collisions;
using Arands.Core;
using Arands.GameState;
using Microsoft.Xna.Framework.Graphics;

namespace Throng
{
	
	/// <summary>
	/// Represents a pickup object that Player object may use.
	/// </summary>
	public class Pickup : ThrongEntity
	{
		public PickupSettings Settings;
		private double removeTime =0;
		private Anim animRemove;
		private Anim animPickedUp;
		private ComponentParticleEmitter particles;
		
		/// <summary>
		/// Seconds left relative to the level clock. Example: setting 5 when TotalTimeInLevel is 30
		/// sets removeTime to 35.
		/// </summary>
		public float TimeLeft 
		{
			get { return (float)(removeTime - screen.TotalTimeInLevel); }
			set {	removeTime = screen.TotalTimeInLevel + value; }
		}
		
		public override void ApplySettings(ComponentSettings settings)
		{
			base.ApplySettings(settings);
			// The cast throws if the settings are not PickupSettings.
			Settings = (PickupSettings)settings;
			
			Position = Settings.Position;
			this.drawType = DrawType.Opaque;
		}
		
		/// <summary>
		/// Initialize character and physics
		/// </summary>
		public override void Initialize()
		{
			// The base Initialize builds PhysicsObject from the character, so the collision
			// handler can only be attached after it.
			base.Initialize();
			
			if (PhysicsObject != null)
			{
				PhysicsObject.Elements[0].Geoms[0].OnCollision = CollisionEvent;
			}
			
			RegisterTextures();
			
			if (character.Anims.ContainsKey("PickedUp"))
				animPickedUp = character.Anims["PickedUp"];
			
			if (character.Anims.ContainsKey("Remove"))
				animRemove = character.Anims["Remove"];
			
			var particleSettings = new ParticleEmitterSettings(Settings.ParticleFile);
			particles = (ComponentParticleEmitter)particleSettings.CreateComponent(ParentScreen);
			particles.Initialize();
		}

		protected override void InitCharacter()
		{
			character = Engine.Instance.Content.LoadFromData<Character>(Settings.CharFile, true);
			character.ContentPath = Settings.CharFile;
			character.Initialize();
			RegisterTextures();
		}
		
        protected override void OnActivate(GameScreen parentScreen) 
		{
			// The lasting time restarts on each activation.
			removeTime = screen.TotalTimeInLevel + this.Settings.LastingTime;
			isAlive = true;
			character.SetAnim("Idle");
			character.CurrentAnim.Play();

			// The body is placed before base.OnActivate adds the physics object to the simulation.
			PhysicsObject.Elements[0].Body.Position 
				= new Microsoft.Xna.Framework.Vector2(position.X,position.Y);
			
			base.OnActivate(parentScreen);
			
			particles.Position = position;
			particles.Activate(parentScreen);
        }

		/// <summary>
		/// Returns false on every path, which in Farseer means the engine applies no contact
		/// response, so the pickup never pushes anything.
		/// </summary>
		protected bool CollisionEvent (Geom geometry1, Geom geometry2, ContactList contactList)
		{
			if (isAlive == false)
				return false;
			
			// If geom2 does not collide with geom1 then we exit this method
			if ((geometry1.CollidesWith & geometry2.CollisionCategories) == 0)
			{
				return false;
			}

			if (geometry2.Tag is BallsPlayer) 
			{
				bool removeNow = true;
				var player = geometry2.Tag as BallsPlayer;

				switch(this.Settings.PickupType)
				{
				case PickupType.Bullets:
				case PickupType.HeatSeeker:
				case PickupType.SpecialBomb:
				case PickupType.Shotgun:
				case PickupType.Lazor:
					// A weapon pickup stays in the level when PickupWeapon returns false.
					removeNow = player.PickupWeapon(Settings.PickupType, (int)this.Settings.Amount);
						break;
				case PickupType.HitPoints:
					// Healing is capped at the player's maximum: 90 plus 25 with a maximum of 100
					// gives 100.
					player.HitPoints = Math.Min(player.HitPoints + this.Settings.Amount, player.Settings.GetHitPointsMax());
					break;
				case PickupType.ThrusterBoost:
				case PickupType.Shield:
					player.HandlePickup(Settings.PickupType, Settings.Amount);
					break;
				}

				if (removeNow)
				{
					// stats
					player.Stats.Pickups++;
					
					if (!string.IsNullOrEmpty(this.Settings.PickupSound))
					{
						Engine.Instance.Audio.Play(this.Settings.PickupSound);
					}
					
					isAlive = false;
					if (animPickedUp != null)
					{
						// Deactivation waits for the animation to finish playing: Duration 1.0 at
						// Speed 2 waits 0.5.
						Deactivate(animPickedUp.Duration / animPickedUp.Speed);
						character.CurrentAnim = animPickedUp;
						animPickedUp.Play();
					}
					else
						Deactivate();
				}
			}
			return false;
		}
		
		public override bool DoDamage(float hitPoints, ThrongEntity damager)
		{
			// pickups take no damage
			return false;
		}
		
		public override void Update()
		{
			base.Update();
			if (isAlive && this.screen.TotalTimeInLevel > removeTime)
			{
				isAlive = false;
				if (animRemove != null)
				{
					Deactivate(animRemove.Duration/animRemove.Speed);
					character.CurrentAnim = animRemove;
					animRemove.Play();
				}
				else
					Deactivate();
			}			
		}
		
		#region Activation

		protected override void OnDeactivate() 
		{
			base.OnDeactivate();
			particles.EnableEmitter(false);
			// Emission stops at once, but the emitter stays active for the system's Duration so
			// existing particles can finish.
			particles.Deactivate(particles.system.Settings.Duration);
		}
		
		#endregion

	}

}
