/*
 * Draws a content-pipeline model placed by its settings. ApplySettings must run before Initialize
 * and Draw: it stores the ModelSettings and builds the rotation matrix. Initialize loads the model
 * by name and turns on default lighting, and Draw builds the world matrix from scale, rotation and
 * position on each call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Arands.Core
{
    public class ModelSettings : ComponentSettings
    {
        public string ModelName;
        public Vector3 Position;
        /// <summary>Yaw (Y), pitch (X) and roll (Z) in radians.</summary>
        public Vector3 Rotation;
        public Vector3 Scale = Vector3.One;
    }

    /// <summary>A content model drawn with default lighting and the engine camera.</summary>
    public class Component3DModel : Component, IDrawable3D
    {
        public new ModelSettings Settings;
        public Model Model;

        public Matrix MatrixRotation { get; set; } = Matrix.Identity;

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            // The cast throws for any other ComponentSettings type.
            Settings = (ModelSettings)settings;
            // The arguments run yaw, pitch, roll, hence the Y, X, Z order; the matrix is built
            // only here, so later edits to Settings.Rotation take effect only after ApplySettings
            // runs again or MatrixRotation is set.
            MatrixRotation = Matrix.CreateFromYawPitchRoll(Settings.Rotation.Y, Settings.Rotation.X, Settings.Rotation.Z);
        }

        public override void Initialize()
        {
            base.Initialize();
            Model = Engine.Instance.Content.Load<Model>(Settings.ModelName);
            foreach (ModelMesh mesh in Model.Meshes)
                foreach (BasicEffect effect in mesh.Effects)
                    effect.EnableDefaultLighting();
        }

        public Vector3 Scale { get { return Settings.Scale; } }
        public Vector3 Position { get { return Settings.Position; } }
        /// <summary>
        /// Scale first, then rotate, then translate, since XNA's row-vector matrices apply the
        /// leftmost one first.
        /// </summary>
        public Matrix MatrixWorld { get { return Matrix.CreateScale(Scale) * MatrixRotation * Matrix.CreateTranslation(Position); } }
        public bool Visible { get { return true; } }
        public DrawType DrawType { get { return DrawType.Opaque; } }

        /// <summary>Draws at once, with depth testing, ahead of the screen's batches.</summary>
        public void Draw()
        {
            GraphicsDevice device = Engine.Instance.Device;
            // Both states are set on every draw because earlier drawing on the device may have
            // left depth testing off or blending on.
            device.DepthStencilState = DepthStencilState.Default;
            device.BlendState = BlendState.Opaque;
            Model.Draw(MatrixWorld, Engine.Instance.Camera.View, Engine.Instance.Camera.Projection);
        }
    }
}
