/*
 * Draws an edge marker toward one tracked enemy ship while the ship is activated and outside the
 * camera frustum. It also computes the static screen geometry that EnemyBlip reads. Update sizes
 * and rotates the sprite, then places it on the screen edge that the camera-to-ship direction
 * leaves through.
 */
using System;
using Microsoft.Xna.Framework;
using Arands.Core;

namespace Throng
{
    public class ShipTracker : Component2DSprite
    {
        /// <summary>
        /// X component of the unit vector aimed at a screen corner: for a 16:9 viewport it is
        /// cos(atan(0.5625)) ≈ 0.87, and any direction whose |X| is above it exits through a side
        /// edge.
        /// </summary>
        internal static float normalizedMaxX;
        internal static float normalScale;
        internal static Vector2 screenMid;
        private EnemyShip shipToTrack;
        private Vector2 initialOffset;
        public EnemyShip ShipToTrack
        {
            get { return shipToTrack; }
            set
            {
                shipToTrack = value;
                Visible = shipToTrack != null;
            }
        }
        public static float RadialDistance = 28;
        public override void Initialize()
        {
            base.Initialize();
            initialOffset = offset;
            // Zero means not yet computed, so only the first instance to initialize fills these
            // statics.
            if (normalizedMaxX == 0f)
            {
                normalizedMaxX = (float)Math.Cos(Math.Atan(1f / Engine.Instance.Camera.Viewport.AspectRatio));
                screenMid = new Vector2(Engine.Instance.ScreenWidth / 2f, Engine.Instance.ScreenHeight / 2f);
            }
            normalScale = scale.X;
        }
        public override void Update()
        {
            if (shipToTrack == null)
            {
                Visible = false;
                return;
            }
            if (!shipToTrack.IsActivated)
            {
                Visible = false;
                ShipToTrack = null;
                return;
            }
            Vector2 toShip = new Vector2(shipToTrack.Position.X - Engine.Instance.Camera.Position.X,
                shipToTrack.Position.Y - Engine.Instance.Camera.Position.Y);
            if (Engine.Instance.Camera.Frustum.Contains(shipToTrack.Position) == ContainmentType.Contains)
            {
                Visible = false;
                return;
            }
            float mag = toShip.Length();
            // Scale eases from twice normal at distance 0 to normal at 50 or more; at 25 the
            // amount is 0.5, which gives 1.5 times normal.
            scale = new Vector2(MathHelper.SmoothStep(normalScale * 2f, normalScale, MathHelper.Clamp(mag / 50f, 0f, 1f)));
            toShip = new Vector2(toShip.X / mag, -toShip.Y / mag);
            RotRadians = (float)Math.Atan2(toShip.Y, toShip.X) + (float)Math.PI /2f;
            // On a 1280x720 screen, direction (0.6, 0.8) fails both side tests and takes the Y>0
            // branch with mult 450, landing at (910, 720) on the bottom edge.
            if (toShip.X > normalizedMaxX)
            {
                float mult = screenMid.X / toShip.X;
                offset = new Vector2(2 * screenMid.X, screenMid.Y + toShip.Y * mult);
            }
            else if (toShip.X < -normalizedMaxX)
            {
                float mult = screenMid.X / toShip.X;
                offset = new Vector2(0, screenMid.Y - toShip.Y * mult);
            }
            else if (toShip.Y > 0)
            {
                float mult = screenMid.Y / toShip.Y;
                offset = new Vector2(screenMid.X + toShip.X * mult, 2 * screenMid.Y);
            }
            else if (toShip.Y < 0)
            {
                float mult = screenMid.Y / toShip.Y;
                offset = new Vector2(screenMid.X - toShip.X * mult, 0);
            }
            base.Update();
        }
    }
}
