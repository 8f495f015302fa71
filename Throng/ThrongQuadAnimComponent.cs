using Arands.Core;
using Arands.GameState;
using Microsoft.Xna.Framework;

namespace Throng
{
	/// <summary>
	/// Draws a character's textured quads with its bone transforms and skips off-screen characters,
	/// checking only every tenth frame.
	/// </summary>
	public class ThrongQuadAnimComponent : ThrongLevelComponent, IDrawable3D
	{
		public static bool GlobalDrawCullingEnabled = true;
		public bool DrawCullingEnabled = true;
		
		protected bool transformDirty = true;
		protected bool rotationDirty = true;
		protected int cullCounter = 0;
		protected bool isCulled;
		protected bool wasCulled;
		static int cullPeriod = 10;
		
		public Matrix[] AbsoluteTransforms = new Matrix[1];
		
		public Character character = null;
		
		protected Vector3 scale = Vector3.One;
		protected Vector3 rotation = Vector3.Zero;
		protected Matrix matrixRotation = Matrix.Identity;
		protected Vector3 position = Vector3.Zero;
		protected Matrix matrixWorld = Matrix.Identity;

		protected bool visible = true;
		
		protected BoundingBox boundingBox;
		
		protected DrawType drawType = DrawType.Floor;
		protected AlphaBlendType alphaBlendType = AlphaBlendType.None;
		
		/// <summary>
		/// Required to register the textures for a character
		/// The problem is that drawables will not be made with knowledge of the draw types until the draw lists are created
		/// So keeping a register textures function solves that.
		/// It is okay to call this function often, it assumes all assets will be loaded from asset cache.
		/// </summary>
		public void RegisterTextures()
		{
			if (character == null)
				return;

			character.ParentScreen = Screen;
			
			character.RegisterTextures(DrawType);
		}
		
        protected override void OnActivate(GameScreen parentScreen) 
		{
			base.OnActivate(parentScreen);
			// offset the cull counters for each one so we don't update all the same frame
			cullCounter = screen.Rand.Next(cullPeriod);
        }

		public override void Update()
		{
			base.Update();
			
			wasCulled = isCulled;
			
			if (!GlobalDrawCullingEnabled || !DrawCullingEnabled)
			{
				isCulled = false;
				return;
			}
				
		
			cullCounter = (cullCounter + 1) % cullPeriod;
			// A culled component rechecks only when its counter wraps to zero, while a visible one
			// goes on to the check every frame.
			if (isCulled && cullCounter != 0)
				return;

			// we're culled and still culling, or our cull counter is up
			if (cullCounter == 0)
			{
				Vector3 pos = Vector3.Zero;
				// Takes the origin through the first absolute bone transform, so only that point
				// is tested against the screen bounds, not the whole shape.
				Vector3.Transform(ref pos, ref AbsoluteTransforms[0], out pos);

				wasCulled = isCulled;
				isCulled = pos.X > screen.CullMax.X || pos.X < screen.CullMin.X ||
					pos.Y > screen.CullMax.Y || pos.Y < screen.CullMin.Y;
			}
		}
		
		#region Components

		public Vector3 Rotation 
		{
			get { return rotation; }
			set	{ rotation = value;	rotationDirty = true; transformDirty = true; }
		}
		
		public Matrix MatrixRotation
		{
			get
			{
				if (rotationDirty)
				{
					matrixRotation = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
					rotationDirty = false;
				}
				return matrixRotation;
			}
			// Setting the matrix directly replaces the one built from Rotation until Rotation is
			// set again.
			set { matrixRotation = value; transformDirty = true; rotationDirty = false;}
		}

		public Vector3 Scale 
		{
			get
			{
				return scale;
			}
			set
			{
				scale = value; transformDirty = true;
			}
		}

		public Vector3 Position 
		{
			get
			{
				return position;
			}
			set
			{
				position = value; transformDirty = true;
			}
		}

		public Matrix MatrixWorld 
		{
			get
			{
				if (transformDirty)
				{
					// Built in scale, rotation, translation order; the cached value is used until
					// Scale, Position or Rotation changes.
					matrixWorld = Matrix.CreateScale(scale) * MatrixRotation * Matrix.CreateTranslation(position);
					transformDirty = false;
				}
				return matrixWorld;
			}
		}
		#endregion
		
		public BoundingBox BoundingBox { get { return boundingBox; } }
		
		#region IDrawable3D
		
		public bool Visible { get { return visible;	} }
		public DrawType DrawType { get { return drawType; } }
		public AlphaBlendType AlphaBlendType { get { return alphaBlendType; }	}
		
		public int DrawOrder { get { return -1; } }
		
		public virtual void Draw()
		{
			if (character == null || !IsActivated) return;
			
			
			
			character.MatrixWorld = MatrixWorld;
			
			// Resized whenever the bone count changes so every bone index is in range.
			if (AbsoluteTransforms.Length != character.Bones.Count)
				AbsoluteTransforms = new Matrix[character.Bones.Count];
		
            character.CopyAbsoluteTransformsTo(AbsoluteTransforms);
			
			// The transforms are still updated while culled, so the cull check keeps following the
			// moving character.
			if (!isCulled)
			{
			
	            foreach (TexturedQuad tq in character.Quads)
	            {
	            	screen.GetBatch(drawType).AddGeometry(tq.Verts, tq.Texture, AbsoluteTransforms[tq.BoneIndex]);
	            }
			}
		}
		
		#endregion
	}
}
