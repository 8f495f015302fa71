/*
 * Base class for level entities that combine an animated character, a 2D physics object, hit
 * points and the visibility zone the entity is in. Initialize loads the character through
 * InitCharacter, builds physics from the character's settings if none exists, then runs
 * InitPhysics and InitStateMachine. Each Update runs controls, state machine, character animation
 * and zone lookup before the base culling update. Activation adds the physics object to the
 * screen's simulation and drives bones from physics bodies; deactivation undoes both.
 */
using Arands.GameState;
using Arands.Core;
using Microsoft.Xna.Framework;
using Arands.Physics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;


namespace Throng
{
	public class ThrongEntity : ThrongQuadAnimComponent 
	{
		#region Fields
		// zones
		public float Depth;

		private VisibilityZone zone;
		
   		/// <summary>
   		/// The 2D accessors below read and write element 0's body, so they need a non-null
   		/// PhysicsObject with at least one element.
   		/// </summary>
   		public PhysicsObject PhysicsObject;
		
		public float RadiusForDamage = 1;
		
		public float HitPoints;
		public float HitPointsMax = 100;
		
		/// <summary>
		/// Cleared by Kill and by subclasses when removed, and set again on every activation.
		/// </summary>
		internal bool isAlive = true;
		
		public bool IsAlive { get { return isAlive; } }
		public bool IsPlayerControlled = false;
		public bool IsHostile = false;
		#endregion

		#region Init
		
		protected virtual void InitPhysics()
		{
			
		}
		
		protected virtual void InitCharacter()
		{
			
		}
		
		protected virtual void InitStateMachine()
		{

		}
		
		#endregion
		
		/// <summary>
		/// Positions (2d)
		/// </summary>
		public Vector2 Position2d 
		{
			get
			{
				return PhysicsObject.Elements[0].Body.position;
			}
			set
			{
				PhysicsObject.Elements[0].Body.Position = value;
			}
		}
		
		public VisibilityZone Zone
		{
			get
			{
				return zone;
			}
		}
		
		/// <summary>
		/// Velocity (2D)
		/// </summary>
		public Vector2 Velocity2d 
		{
			get
			{
				return PhysicsObject.Elements[0].Body.LinearVelocity;
			}
			set { PhysicsObject.Elements[0].Body.LinearVelocity = value; }
		}
		
		/// <summary>
		/// Rotation (2D)
		/// </summary>
		public float Rotation2d
		{
			get { return PhysicsObject.Elements[0].Body.Rotation; }
			set {PhysicsObject.Elements[0].Body.Rotation = value; }
		}
		
		public override void Initialize()
		{
			base.Initialize();
			
			InitCharacter();
			
			if (character != null)
				AbsoluteTransforms = new Matrix[character.Bones.Count];
			
			// Physics is built from the character only when no PhysicsObject has been assigned.
			if (PhysicsObject == null && character != null && character.PhysicsSettings != null)
			{
				// Bone transforms are taken at identity so body offsets come out in the
				// character's local space, not in world space.
				character.MatrixWorld = Matrix.Identity;
				character.CopyAbsoluteTransformsTo(character.AbsoluteTransforms);
				
				foreach (var element in character.PhysicsSettings.Elements)
				{
					// An element with a negative IdTag has no bone, so its body keeps its own offset.
					if (element.IdTag >= 0)
					{
						CharacterBone b = character.Bones[element.IdTag];
						element.Body.Offset = VectorUtils.AsVec2(character.AbsoluteTransforms[b.Index].Translation);
					}
					foreach (var geom in element.Geoms)
					{
						var verts = new FarseerGames.FarseerPhysics.Collisions.Vertices(geom.Verts);
						// Each geometry is offset by its vertex centroid measured from its body's
						// offset.
						geom.Offset = verts.GetCentroid() - element.Body.Offset;
					}
				}
				
				// The object is created at the entity's current Position and tagged with it, which
				// lets collision handlers reach the entity.
				PhysicsObject = character.PhysicsSettings.CreateObject(new Vector2(this.Position.X, this.Position.Y));
				PhysicsObject.Tag = this;
			}
			
			InitPhysics();
			
			InitStateMachine();
			
			if (character != null)
			{
				character.MatrixWorld = MatrixWorld;
		
				// Reallocated because the array sized before physics setup may not match the
				// character's bone count.
				if (AbsoluteTransforms.Length != character.Bones.Count)
					AbsoluteTransforms = new Matrix[character.Bones.Count];
		
	            character.CopyAbsoluteTransformsTo(AbsoluteTransforms);
			}
		}
		
		/// <summary>
		/// Do damage to this entity.
		/// </summary>
		/// <param name="hitPoints">Hit points to apply</param>
		/// <param name="damager">The damaging entity</param>
		public virtual bool DoDamage(float hitPoints, ThrongEntity damager)
		{
			// Only the hit that takes HitPoints to zero or below returns true. Example: 10 HP hit
			// for 15 gives -5 and a kill; later hits return false because isAlive is false.
			if (isAlive && HitPoints > 0)
			{
				HitPoints -= hitPoints;
				if (HitPoints <= 0)
				{
					Kill();
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Kill this object - Do not inherit lightly
		/// </summary>
		public virtual void Kill()
		{
			isAlive = false;
		}
		
		protected virtual void UpdateControls()
		{
			
		}
		
		protected virtual void UpdateStates()
		{
			if (StateMachine != null)
			{
				StateMachine.Update();
			}
		}
		
		protected virtual void UpdateCharacter()
		{
			if (character != null)
			{
                character.Update();
			}
		}
		
		/// <summary>
		/// State updates see this frame's controls, and the zone is found after the character has
		/// moved.
		/// </summary>
		public override void Update()
		{
			UpdateControls();
			UpdateStates();
			UpdateCharacter();
			UpdateZone();
			base.Update();
		}
		
		protected void UpdateZone()
		{
			// The previous zone is passed along with the physics position to the level's
			// visibility lookup.
			zone = screen.LevelSettings.Visibility.FindZone(zone, Position2d);
		}

		
		#region Activation
        protected override void OnActivate(GameScreen parentScreen) 
		{
			base.OnActivate(parentScreen);
			
			if (PhysicsObject != null)
			{
				PhysicsObject.AddTo(screen.PhysicsSim2D);
				
				// override the character bone transforms to allow physics to guide the animation
				// this is done in an onactivate because we need one per object
				foreach (PhysicsElement el in PhysicsObject.Elements)
				{
					// Disabled elements and elements with no bone are skipped here and in
					// OnDeactivate, so both walk the same set of bones.
					if (el.Enabled == false)
						continue;
					if (el.IdTag < 0)
						continue;
					
					var bone = character.Bones[el.IdTag];
					bone.TransformOverride = el.Body.GetBodyMatrix;
				}
			}
			
			isAlive = true;
			// Every activation restarts the "Idle" animation, when the character has one.
			if (character != null && character.Anims.ContainsKey("Idle"))
			{
				character.CurrentAnim = character.Anims["Idle"];
				character.CurrentAnim.Play();
			}
        }
		

		protected override void OnDeactivate() 
		{
			base.OnDeactivate();
	
			if (PhysicsObject != null)
			{
				PhysicsObject.RemoveFrom(screen.PhysicsSim2D);
				
				// clear the override now that we're destroying this object
				foreach (PhysicsElement el in PhysicsObject.Elements)
				{
					if (el.Enabled == false)
						continue;
					if (el.IdTag < 0)
						continue;
					
					var bone = character.Bones[el.IdTag];
					// Without this, the bone would still follow a body that is no longer in the
					// simulation.
					bone.TransformOverride = null;
				}
			}
		}
		
		#endregion

	}

}
