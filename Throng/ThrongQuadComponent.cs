/*
 * A level component that draws one textured quad from its settings, optionally driven by a physics
 * body. Settings must be applied before Initialize, which builds the physics element and registers
 * the quad's texture with the screen. While the component is active, Update copies the body's 2D
 * position and rotation into the quad. The rotation and world matrices are rebuilt lazily through
 * dirty flags, and Draw culls against the camera frustum before batching.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

using Arands;
using Arands.Core;
using Arands.Physics;
using Arands.GameState;

namespace Throng
{
    public class ThrongQuadComponent : ThrongLevelComponent, IDrawable3D
    {
        public QuadSettings Settings;

        // If not null, this item can be influenced by gravity or other physics.
        public PhysicsElement Physics = null;


        /// <summary>
        /// Both flags start dirty, so the first read or draw builds the matrices instead of
        /// returning defaults.
        /// </summary>
        protected bool transformDirty = true;
        protected bool rotationDirty = true;
        
        /// <summary>
        /// Angles in radians: Y is yaw, X is pitch and Z is roll. Only Z is fed from settings and
        /// physics.
        /// </summary>
        Vector3 rotation;
        protected Vector3 scale = Vector3.One;
        protected Vector3 position;
        protected Matrix matrixRotation;
        protected Matrix matrixWorld = Matrix.Identity;
                
        protected BoundingBox boundingBox;
        protected bool visible = true;

        protected DrawType drawType;
        protected AlphaBlendType alphaBlendType;
                
        #region Component Overridden methods

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);

            Settings = settings as QuadSettings;

            if (Settings == null)
                throw new Exception("Invalid content settings type");

            this.rotation.Z = Settings.Rotation;
            this.position = Settings.Position;
        }

        public override void Initialize()
        {
            base.Initialize();

            if (Settings.Quad != null)
                Settings.Quad.Initialize();

            if (Settings.PhysicsSettings != null)
            {
                // The physics element gets only X and Y. Z stays with this component.
                Physics = Settings.PhysicsSettings.CreateElement(
                    new Vector2(position.X, position.Y));
                Physics.Body.Rotation = this.rotation.Z;
            }
            // Uses screen, which base.Initialize set.
            screen.RegisterTexture(DrawType, Settings.Quad.Texture);
        }

        protected override void OnActivate(GameScreen parentScreen)
        {
            base.OnActivate(parentScreen);
            // The physics element joins the simulation only while the component is active and
            // leaves it on deactivation.
            if (Physics != null)
                Physics.AddTo(screen.PhysicsSim2D);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            if (Physics != null)
            {
                Physics.RemoveFrom(screen.PhysicsSim2D);
                Physics.Body.ResetDynamics();
            }
        }
        public override void Update()
        {
            base.Update();

            if (IsActivated && Physics != null)
            {
                // The body drives the quad: X and Y follow it and Z stays. Both flags then mark
                // the matrices for rebuilding.
                this.position.X = Physics.Body.position.X;
                this.position.Y = Physics.Body.position.Y;
                transformDirty = true;

                this.rotation.Z = Physics.Body.Rotation;
                rotationDirty = true;
            }
        }
        #endregion

        #region IDrawable3D Members

        public Vector3 Rotation
        {
            get { return rotation; }
            set
            {
                rotation = value;
                // Both flags are needed because the world matrix is built from the rotation
                // matrix.
                rotationDirty = true;
                transformDirty = true;
            }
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
            set
            {
                matrixRotation = value;
                // Assigning a matrix directly leaves the Euler angles in Rotation unchanged.
                transformDirty = true;
            }
        }

        public Vector3 Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                transformDirty = true;
            }
        }

        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                transformDirty = true;
            }
        }

        public Matrix MatrixWorld
        {
            get
            {
                if (transformDirty)
                {
                    // With XNA's row vectors, this scales first, then rotates, then translates.
                    // With no rotation, scale 2 and position (5,0,0) map local point (1,0,0) to
                    // (7,0,0).
                    matrixWorld = Matrix.CreateScale(scale) * MatrixRotation * Matrix.CreateTranslation(position);
                    transformDirty = false;
                }

                return matrixWorld;
            }
        }

        public BoundingBox BoundingBox
        {
            get { return boundingBox; }
        }

        public bool Visible
        {
            get { return visible; }
        }

        public DrawType DrawType
        {
            get { return drawType; }
        }

        public AlphaBlendType AlphaBlendType
        {
            get { return alphaBlendType; }
        }

        public int DrawOrder
        {
            // The same constant, -1, for every quad.
            get { return -1; }
        }

        public virtual void Draw()
        {
            if (transformDirty)
            {
                // The same rebuild as MatrixWorld, written directly to the field.
                matrixWorld = Matrix.CreateScale(scale) * MatrixRotation * Matrix.CreateTranslation(position);
                transformDirty = false;
            }
            
            // The quad's offset is moved into world space and used as the single point for
            // culling.
            Vector3 centre = Settings.Quad.Offset;
            Vector3.Transform(ref centre, ref matrixWorld, out centre);

            ContainmentType type;
            Engine.Instance.Camera.Frustum.Contains(ref centre, out type);
            // Only that point is tested, so a quad whose centre lies outside the frustum is
            // skipped even when part of it would be on screen.
            if (type == ContainmentType.Contains)
            {
                screen.GetBatch(DrawType).AddGeometry(Settings.Quad.Verts, Settings.Quad.Texture, matrixWorld);
            }
        }
        #endregion

    }
}
