/// Determines which entities can see which regions of the level

namespace Throng
{
    using System.Collections.Generic;
    using Arands.Core;
    using FarseerGames.FarseerPhysics.Dynamics;
    using FarseerGames.FarseerPhysics.Factories;
    using Microsoft.Xna.Framework;
    using Arands.Diagnostics;
    using Microsoft.Xna.Framework.Graphics;
    using FarseerGames.FarseerPhysics.Collisions;

    /// <summary>
    /// Holds the visibility zones of a level, and lets them be drawn and edited as diagnostics.
    /// </summary>
    public class VisibilityComponent : ThrongLevelComponent, IEditableDiagnosticsProvider
    {
        /// <summary>
        /// DrawDiag and the editable points work on Settings.Zones, not on this list.
        /// </summary>
        public List<VisibilityZone> Zones = new List<VisibilityZone>();
        public VisibilityZoneSettings Settings;

        public override void ApplySettings(ComponentSettings settings)
        {
            Settings = settings as VisibilityZoneSettings;
            base.ApplySettings(settings);
        }

        #region IDiagnosticsProvider

        private VertexPositionColor[] diagVerts;
        private int diagSegCount;

        public void DrawDiag(Color drawColour)
        {
            foreach (VisibilityZone zone in Settings.Zones)
            {
                VectorRenderer.DrawBoundingBox(zone.Min, zone.Max, 0f);
            }
        }        

        public int EditablePointCount
        {
            // Each zone gives four corner points, numbered zone by zone: zone 0 owns 0 to 3, zone
            // 1 owns 4 to 7.
            get { return Settings.Zones.Count * 4; }
        }

        public Vector2 GetEditablePoint(int i)
        {
            // For i = 6, zoneIndex is 1 and corner is 6 - 4 = 2, the zone's Max.
            int zoneIndex = i / 4;
            int corner = i - zoneIndex * 4;

            VisibilityZone zone = Settings.Zones[zoneIndex];

            Vector3 pos = Vector3.Zero;

            // The corners go round the box: Min, top-left (Min.X, Max.Y), Max, then bottom-right
            // (Max.X, Min.Y).
            switch (corner)
            {
                case 0: pos = new Vector3(zone.Min, 0); break;
                case 1: pos = new Vector3(zone.Min.X, zone.Max.Y, 0); break;
                case 2: pos = new Vector3(zone.Max, 0); break;
                case 3: pos = new Vector3(zone.Max.X, zone.Min.Y, 0); break;
            }

            Vector3 projected = Engine.Instance.Camera.Project(pos, Matrix.Identity);

            // Turns pixel coordinates into the range -1 to 1 with Y flipped: x 0 gives -1, x
            // ScreenWidth gives 1, y 0 gives +1.
            return new Vector2(
                2.0f * projected.X / Engine.Instance.ScreenWidth - 1,
                -2.0f * projected.Y / Engine.Instance.ScreenHeight + 1);
        }

        public void SetEditablePoint(int i, Vector2 newPos)
        {
            int zoneIndex = i / 4;
            int corner = i - zoneIndex * 4;

            VisibilityZone zone = Settings.Zones[zoneIndex];

            // Undoes the GetEditablePoint mapping: newPos.X -1 gives pixel 0, and newPos.Y 1 gives
            // pixel row 0.
            Vector2 nCoord = new Vector2(
                0.5f * (newPos.X + 1) * Engine.Instance.ScreenWidth,
                -0.5f * (newPos.Y - 1) * Engine.Instance.ScreenHeight);

            Vector2 u = Engine.Instance.Camera.Unproject(nCoord);

            // Corners 1 and 3 each set one coordinate of Min and one of Max, so dragging any
            // corner keeps the box axis-aligned.
            switch (corner)
            {
                case 0: zone.Min = u; break;
                case 1: zone.Min.X = u.X; zone.Max.Y = u.Y; break;
                case 2: zone.Max = u; break;
                case 3: zone.Max.X = u.X; zone.Min.Y = u.Y; break;
            }
        }

        #endregion

    }
}
