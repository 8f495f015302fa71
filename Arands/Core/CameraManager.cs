using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Arands.Core
{
    public enum CameraMode
    {
        /// <summary>The camera stays where Position puts it.</summary>
        Free,
        /// <summary>The camera glides towards TargetPos at FollowSpeed.</summary>
        LookAtPos,
        /// <summary>The camera jumps to TargetPos.</summary>
        PanInstant,
    }

    /// <summary>
    /// The 3D perspective camera. With a zero Rotation it looks along +Z; Rotation is yaw (Y),
    /// pitch (X) and roll (Z) in radians. FieldOfView is vertical; AspectRatio is the viewport's.
    /// </summary>
    public class CameraManager
    {
        readonly Random random = new Random();
        float shakeAmount, shakeTime, shakeDuration;

        public Vector3 Position { get; set; }
        public Vector3 TargetPos { get; set; }
        public Vector3 Rotation { get; set; }
        public CameraMode Mode { get; set; }
        /// <summary>Fraction of the distance to TargetPos covered per second in LookAtPos mode.</summary>
        public float FollowSpeed { get; set; } = 1;
        /// <summary>False freezes the camera's movement and shake.</summary>
        public bool Enabled { get; set; } = true;
        public float FieldOfView { get { return MathHelper.PiOver4; } }
        public Viewport Viewport { get; set; }
        public float AspectRatio { get { return Viewport.AspectRatio; } }
        public BoundingFrustum Frustum { get; } = new BoundingFrustum(Matrix.Identity);

        internal Matrix View { get; private set; } = Matrix.Identity;
        internal Matrix Projection { get; private set; } = Matrix.Identity;

        public void DoShake(float amount, float duration)
        {
            shakeAmount = amount;
            shakeTime = shakeDuration = duration;
        }

        public void Update(float dt)
        {
            if (Enabled)
            {
                if (Mode == CameraMode.PanInstant)
                    Position = TargetPos;
                else if (Mode == CameraMode.LookAtPos)
                    Position += (TargetPos - Position) * Math.Min(1f, FollowSpeed * dt);
                shakeTime = Math.Max(0, shakeTime - dt);
            }

            Vector3 eye = Position;
            if (shakeTime > 0)
                eye += new Vector3((float)random.NextDouble() * 2 - 1, (float)random.NextDouble() * 2 - 1, 0)
                    * shakeAmount * shakeTime / shakeDuration;
            Matrix rotation = Matrix.CreateFromYawPitchRoll(Rotation.Y, Rotation.X, Rotation.Z);
            View = Matrix.CreateLookAt(eye, eye + Vector3.Transform(Vector3.Backward, rotation), Vector3.Transform(Vector3.Up, rotation));
            Projection = Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, 0.1f, 1000f);
            Frustum.Matrix = View * Projection;
        }

        /// <summary>World position to screen pixels (Z is the depth).</summary>
        public Vector3 Project(Vector3 v, Matrix world)
        {
            return Viewport.Project(v, Projection, View, world);
        }

        /// <summary>Screen pixels to the world point on the z = 0 plane under them.</summary>
        public Vector2 Unproject(Vector2 v)
        {
            Vector3 near = Viewport.Unproject(new Vector3(v, 0), Projection, View, Matrix.Identity);
            Vector3 far = Viewport.Unproject(new Vector3(v, 1), Projection, View, Matrix.Identity);
            Vector3 p = near + (far - near) * (-near.Z / (far.Z - near.Z));
            return new Vector2(p.X, p.Y);
        }
    }
}
