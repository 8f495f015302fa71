/*
 * Draws an on-screen edge marker that points toward one tracked enemy while that enemy is outside
 * the camera frustum. Each Update takes the camera-to-enemy vector, enlarges the sprite when the
 * enemy is close, turns it toward the enemy and pins it to the screen edge that the direction
 * crosses. The edge test reads normalizedMaxX and screenMid from ShipTracker, which sets them in
 * its Initialize, so a ShipTracker must be initialized before a blip updates.
 */
using System;
using Microsoft.Xna.Framework;
using Arands.Core;

namespace Throng
{
    public class EnemyBlip : Component2DSprite
    {
        /// <summary>
        /// Shared by all blips; each Initialize overwrites it with that instance's scale.X, so the
        /// last blip initialized sets it.
        /// </summary>
        internal static float normalScale;
        private Enemy enemyToTrack;
        private Vector2 initialOffset;
        private LevelScreen level;
        private HudSquareOne hud;
        private double enemySetTime;
        public Enemy EnemyToTrack
        {
            get { return enemyToTrack; }
            set
            {
                // Records when the enemy was assigned, for the timeout in Update; level is
                // assigned in Initialize, so this setter needs Initialize to have run.
                enemySetTime = level.TotalTimeInLevel;
                enemyToTrack = value;
            }
        }
        public static float RadialDistance = 20;
        public override void Initialize()
        {
            base.Initialize();
            initialOffset = offset;
            level = Engine.Instance.GameScreens.GetScreen<LevelScreen>();
            hud = Engine.Instance.GameScreens.GetScreen<HudSquareOne>();
            normalScale = scale.X;
        }
        public override void Update()
        {
            if (enemyToTrack == null)
            {
                Visible = false;
                return;
            }
            // && binds tighter than ||, so a dead enemy always drops the blip, while a live one is
            // dropped only after more than 2 has passed since assignment and the blip is fully
            // transparent.
            if (!enemyToTrack.IsAlive || level.TotalTimeInLevel - enemySetTime > 2 && Alpha == 0)
            {
                Visible = false;
                enemyToTrack = null;
                return;
            }
            if (Engine.Instance.Camera.Frustum.Contains(enemyToTrack.Position) == ContainmentType.Contains)
            {
                Visible = false;
                return;
            }
            else
            {
                Visible = true;
            }
            Vector2 toEnemy = new Vector2(enemyToTrack.Position.X - Engine.Instance.Camera.Position.X,
                enemyToTrack.Position.Y - Engine.Instance.Camera.Position.Y);
            float mag = toEnemy.Length();
            scale = new Vector2(MathHelper.SmoothStep(normalScale * 2f, normalScale, MathHelper.Clamp(mag / 50f, 0f, 1f)));
            // Y is negated so that positive Y selects the bottom edge below and negative Y selects
            // the top edge.
            toEnemy = new Vector2(toEnemy.X / mag, -toEnemy.Y / mag);
            RotRadians = (float)Math.Atan2(toEnemy.Y, toEnemy.X) + (float)Math.PI /2f;
            if (toEnemy.X > ShipTracker.normalizedMaxX)
            {
                float mult = ShipTracker.screenMid.X / toEnemy.X;
                offset = new Vector2(2 * ShipTracker.screenMid.X, ShipTracker.screenMid.Y + toEnemy.Y * mult);
            }
            else if (toEnemy.X < -ShipTracker.normalizedMaxX)
            {
                float mult = ShipTracker.screenMid.X / toEnemy.X;
                offset = new Vector2(0, ShipTracker.screenMid.Y - toEnemy.Y * mult);
            }
            else if (toEnemy.Y > 0)
            {
                float mult = ShipTracker.screenMid.Y / toEnemy.Y;
                offset = new Vector2(ShipTracker.screenMid.X + toEnemy.X * mult, 2 * ShipTracker.screenMid.Y);
            }
            else if (toEnemy.Y < 0)
            {
                float mult = ShipTracker.screenMid.Y / toEnemy.Y;
                offset = new Vector2(ShipTracker.screenMid.X - toEnemy.X * mult, 0);
            }
            base.Update();
        }
    }
}
