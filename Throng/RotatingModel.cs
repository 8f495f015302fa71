/// Wrapper 3d model implementing rotating options

namespace Throng
{
    using Arands.Core;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// A rotating 3d static model.
    /// </summary>
    public class RotatingModel : Component3DModel
    {
        LevelScreen screen;

        public override void Initialize()
        {
            base.Initialize();
            // The as-cast gives null when the parent screen is not a LevelScreen, and Update reads
            // TotalTimeInLevel from this field.
            screen = ParentScreen as LevelScreen;
        }

        public override void Update()
        {
            base.Update();

            float angle = (float)screen.TotalTimeInLevel;
            // Each Rotation component is a rate per unit of level time, in radians: Rotation.Y 0.5
            // at time 4 gives a yaw of 2.
            MatrixRotation = Matrix.CreateFromYawPitchRoll(Settings.Rotation.Y * angle, Settings.Rotation.X * angle, Settings.Rotation.Z * angle);

        }
    }
}
