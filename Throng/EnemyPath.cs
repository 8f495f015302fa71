/*
 * Holds an enemy waypoint graph and picks the segments that enemies travel along. Initialize links
 * every pair of waypoints that are within MaxConnectionLength and have no terrain between them, as
 * two opposite directed segments. Each entity keeps its own current segment and last waypoint,
 * passed in by ref. GetNextTarget wanders at random, and GetNextTargetTowards steers toward a
 * target. When an entity has no segment yet, the private GetNewSegment methods place it between
 * its nearest waypoint and that waypoint's nearest neighbour. The class also draws the graph as
 * diagnostic lines and exposes the waypoints as editable screen points.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Arands.Core;
using Arands.Diagnostics;

namespace Throng
{
	public class EnemyPath : ThrongLevelComponent, IEditableDiagnosticsProvider
	{
        /// <summary>
        /// Hides the base Settings field with the typed path settings.
        /// </summary>
        public new EnemyPathSettings Settings;

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            // A direct cast, so settings of any other type throw InvalidCastException instead of
            // leaving a null.
            Settings = (EnemyPathSettings)settings;
        }

        public override void Initialize()
        {
            // Without this guard a second call would add every connection again and duplicate the
            // segments.
            if (IsInitialized) { return; }
            base.Initialize();
            // Squared lengths are compared, which avoids square roots. For example, a
            // MaxConnectionLength of 10 gives 100, so waypoints 9 apart (81) link and waypoints 11
            // apart (121) do not.
            float maxDistSqr = Settings.MaxConnectionLength * Settings.MaxConnectionLength;
            for (int i = 0; i < Settings.Waypoints.Count - 1; i++)
            {
                // j starts at i + 1, so each unordered pair is tested once. Five waypoints give 10
                // tests.
                for (int j = i + 1; j < Settings.Waypoints.Count; j++)
                {
                    Vector2 p1 = Settings.Waypoints[i].Pos;
                    Vector2 p2 = Settings.Waypoints[j].Pos;
                    float distSqr;
                    Vector2.DistanceSquared(ref p1, ref p2, out distSqr);
                    if (distSqr < maxDistSqr && !screen.RayTerrainCollide(ref p1, ref p2))
                    {
                        // Each segment goes into the connection list of its start waypoint. A
                        // therefore always equals the waypoint that owns the list, and every link
                        // has a reverse segment.
                        Settings.Waypoints[i].Connections.Add(new EnemyPathSegment(Settings.Waypoints[i], Settings.Waypoints[j]));
                        Settings.Waypoints[j].Connections.Add(new EnemyPathSegment(Settings.Waypoints[j], Settings.Waypoints[i]));
                    }

                }
            }

            foreach (EnemyWaypoint w in Settings.Waypoints)
            {
                // The zone stored here is what GetNewSegment compares against the entity's zone.
                w.Zone = screen.LevelSettings.Visibility.FindZone(null, w.Pos);
            }
        }

        /// <summary>
        /// B of currentSeg is the point the entity steers to. The segment only changes once the
        /// entity is inside B's radius, so between arrivals the same segment comes back and the
        /// result is true. A null segment is handed to GetNewSegmentTowards, whose result is
        /// returned.
        /// </summary>
        public bool GetNextTargetTowards(ThrongEntity entity, ref Vector2 targetPos, ref EnemyPathSegment currentSeg, ref EnemyWaypoint lastWaypoint)
        {
            if (currentSeg == null)
            {
                return GetNewSegmentTowards(entity, targetPos, ref currentSeg, ref lastWaypoint);
            }
            float d;
            Vector2 epos = entity.Position2d;
            Vector2.DistanceSquared(ref epos, ref currentSeg.B.Pos, out d);
            if (d < currentSeg.B.RadiusSquared)
            {
                var conns = currentSeg.B.Connections;
                // With one outgoing link there is no choice, and it is taken even if it leads
                // straight back.
                if (conns.Count == 1)
                {
                    lastWaypoint = currentSeg.A;
                    currentSeg = conns[0];
                    return true;
                }
                // The `useSeg == null` test makes sure the first segment is taken even when every
                // dot product is below -1, which happens when every branch points away from the
                // target.
                float largestValue = -1;
                EnemyPathSegment useSeg = null;
                float f;
                foreach (EnemyPathSegment s in conns)
                {
                    // The segment direction is not normalised, so longer branches score higher.
                    // Example: for a target offset of (5,5), a branch of (10,0) scores 50 and one
                    // of (0,3) scores 15, so the first branch is chosen.
                    f = Vector2.Dot(s.B.Pos - s.A.Pos, targetPos - epos);
                    if (f > largestValue || useSeg == null)
                    {
                        largestValue = f;
                        useSeg = s;
                    }
                }
                // The waypoint just left (A of the finished segment) is recorded before the
                // segment is replaced.
                lastWaypoint = currentSeg.A;
                currentSeg = useSeg;
                return true;
            }
            else
            {
                // currentSeg is known to be non-null here, so this returns true while the entity
                // is still on its way to B.
                return currentSeg != null;
            }
        }

        public bool GetNextTarget(ThrongEntity entity, ref EnemyPathSegment currentSeg, ref EnemyWaypoint lastWaypoint)
        {
            if (currentSeg == null)
            {
                return GetNewSegment(entity, ref currentSeg, ref lastWaypoint);
            }
            float d;
            Vector2 epos = entity.Position2d;
            Vector2.DistanceSquared(ref epos, ref currentSeg.B.Pos, out d);
            if (d < currentSeg.B.RadiusSquared)
            {
                var conns = currentSeg.B.Connections;
                if (conns.Count == 1)
                {
                    lastWaypoint = currentSeg.A;
                    currentSeg = conns[0];
                    
                    return true;
                }
                else
                {
                    // lastWaypoint becomes A of the finished segment. If the random pick leads
                    // back there, the next index is used, wrapping to 0. Example: with 3 links, if
                    // index 2 returns to A, link 0 is used. A U-turn can still happen if that next
                    // link also returns to A.
                    int i = screen.Rand.Next() % conns.Count;
                    lastWaypoint = currentSeg.A;
                    if (conns[i].B == lastWaypoint)
                    {
                        currentSeg = conns[(i + 1) % conns.Count];
                    }
                    else
                    {
                        currentSeg = conns[i];
                    }
                    return true;
                }
            }
            else
            {
                return currentSeg != null;
            }
        }

        /// <summary>
        /// Finds the nearest waypoint and then its nearest linked neighbour, both by squared
        /// distance. It then orients the segment between them so that the entity heads to whichever
        /// of the two lies more in the direction of the target. With no neighbour, both refs are
        /// cleared and false is returned.
        /// </summary>
        private bool GetNewSegmentTowards(ThrongEntity entity, Vector2 targetPos, ref EnemyPathSegment currentSeg, ref EnemyWaypoint lastWaypoint)
        {
            Vector2 epos = entity.Position2d;
            Vector2 evelo = entity.Velocity2d;
            float minDist = float.MaxValue;
            float minDist2 = float.MaxValue;
            EnemyWaypoint closestWaypoint = null;
            EnemyWaypoint closestWaypoint2 = null;
            float d;
            foreach (EnemyWaypoint w in Settings.Waypoints)
            {
                Vector2.DistanceSquared(ref epos, ref w.Pos, out d);
                if (d < minDist)
                {
                    minDist = d;
                    closestWaypoint = w;
                }
            }

            float d2;
            foreach (EnemyPathSegment s in closestWaypoint.Connections)
            {
                Vector2.DistanceSquared(ref epos, ref s.B.Pos, out d2);
                if (d2 < minDist2)
                {
                    minDist2 = d2;
                    closestWaypoint2 = s.B;
                }
            }

            if (closestWaypoint2 == null)
            {
                currentSeg = null;
                lastWaypoint = null;
                return false;
            }

            Vector2 toClosest = closestWaypoint.Pos - epos;
            toClosest.Normalize();
            Vector2 toClosest2 = closestWaypoint2.Pos - epos;
            toClosest2.Normalize();
            Vector2 toTarget = targetPos - epos;
            toTarget.Normalize();

            // Unit directions are compared by dot product. Example: with the target straight
            // ahead, a nearest waypoint straight ahead scores 1 and a neighbour to the side scores
            // 0, so the segment runs from the neighbour to the nearest waypoint. The reverse
            // segment is looked up in the other waypoint's list, where the pairwise links from
            // Initialize place it.
            if (Vector2.Dot(toClosest, toTarget) > Vector2.Dot(toClosest2, toTarget))
            {
                foreach (EnemyPathSegment s in closestWaypoint2.Connections)
                {
                    if (s.B == closestWaypoint)
                    {
                        currentSeg = s;
                        return true;
                    }
                }
            }
            else
            {
                foreach (EnemyPathSegment s in closestWaypoint.Connections)
                {
                    if (s.B == closestWaypoint2)
                    {
                        currentSeg = s;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same nearest-waypoint and nearest-neighbour search as GetNewSegmentTowards, but
        /// picks the direction from visibility zones and velocity instead of from a target. The
        /// entity heads to whichever of the two waypoints shares its zone. If both do, it heads to
        /// the one it is already moving toward. If neither does, both refs are cleared and false is
        /// returned.
        /// </summary>
        private bool GetNewSegment(ThrongEntity entity, ref EnemyPathSegment currentSeg, ref EnemyWaypoint lastWaypoint)
        {
            Vector2 epos = entity.Position2d;
            Vector2 evelo = entity.Velocity2d;
            float minDist = float.MaxValue;
            float minDist2 = float.MaxValue;
            EnemyWaypoint closestWaypoint = null;
            EnemyWaypoint closestWaypoint2 = null;
            float d;
            foreach (EnemyWaypoint w in Settings.Waypoints)
            {
                Vector2.DistanceSquared(ref epos, ref w.Pos, out d);
                if (d < minDist)
                {
                    minDist = d;
                    closestWaypoint = w;
                }
            }

            float d2;
            foreach (EnemyPathSegment s in closestWaypoint.Connections)
            {
                Vector2.DistanceSquared(ref epos, ref s.B.Pos, out d2);
                if (d2 < minDist2)
                {
                    minDist2 = d2;
                    closestWaypoint2 = s.B;
                }
            }

            if (closestWaypoint2 == null)
            {
                currentSeg = null;
                lastWaypoint = null;
                return false;
            }

            if (closestWaypoint != null)
            {

                bool closestInZone = entity.Zone == closestWaypoint.Zone;
                bool closest2InZone = entity.Zone == closestWaypoint2.Zone;
                if (closestInZone && closest2InZone)
                {
                    // v points from the neighbour to the nearest waypoint. A positive dot product
                    // with the velocity means the entity is already moving toward the nearest
                    // waypoint, so the segment that ends there is chosen. Zero or negative
                    // velocity alignment picks the neighbour instead.
                    Vector2 v = closestWaypoint.Pos - closestWaypoint2.Pos;
                    float f;
                    Vector2.Dot(ref v, ref evelo, out f);
                    if (f > 0)
                    {
                        foreach (EnemyPathSegment s in closestWaypoint2.Connections)
                        {
                            if (s.B == closestWaypoint)
                            {
                                currentSeg = s;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        foreach (EnemyPathSegment s in closestWaypoint.Connections)
                        {
                            if (s.B == closestWaypoint2)
                            {
                                currentSeg = s;
                                return true;
                            }
                        }
                    }
                }
                else if (closestInZone)
                {
                    foreach (EnemyPathSegment s in closestWaypoint2.Connections)
                    {
                        if (s.B == closestWaypoint)
                        {
                            currentSeg = s;
                            return true;
                        }
                    }
                }
                else if (closest2InZone)
                {
                    foreach (EnemyPathSegment s in closestWaypoint.Connections)
                    {
                        if (s.B == closestWaypoint2)
                        {
                            currentSeg = s;
                            return true;
                        }
                    }
                }
                else
                {
                    currentSeg = null;
                    lastWaypoint = null;
                    return false;
                }
            }
            return false;
        }


        /// <summary>
        /// The line-list vertices are built once, on the first DrawDiag, and then reused. The
        /// colour passed on that first call stays in the vertices, and later colours are not
        /// applied. diagSegCount is the number of two-vertex segments filled in.
        /// </summary>
        VertexPositionColor[] diagVerts;
        int diagSegCount;
        public void DrawDiag(Color drawColour)
        {
            if (diagVerts == null) { InitDiag(drawColour); }
            VectorRenderer.DrawLineSegments(diagVerts, diagSegCount);
        }
        private void InitDiag(Color drawColour)
        {
            // Starts with 4 vertices per waypoint and grows as needed. Both directed segments of
            // each link are added, so every link is drawn twice.
            int i = Settings.Waypoints.Count * 4;
            diagVerts = new VertexPositionColor[i];
            
            
            for (i = 0; i < Settings.Waypoints.Count; i++)
            {
                
                foreach (EnemyPathSegment es in Settings.Waypoints[i].Connections)
                {
                    // Checks for room for this segment plus one more (4 vertices). When short, the
                    // array grows by 40 vertices, enough for 20 segments.
                    if (diagVerts.Length < diagSegCount * 2 + 4)
                    {
                        Array.Resize(ref diagVerts, diagVerts.Length + 10 * 4);
                    }
                    diagVerts[diagSegCount * 2].Position = new Vector3(es.A.Pos, 0);
                    diagVerts[diagSegCount * 2].Color = drawColour;
                    diagVerts[diagSegCount * 2 + 1].Position = new Vector3(es.B.Pos, 0);
                    diagVerts[diagSegCount * 2 + 1].Color = drawColour;
                    diagSegCount++;
                }

                // Makes room for the three segments of the triangle marker drawn around each
                // waypoint, with corners at offsets (0,1), (-1,-1) and (1,-1) in world units.
                if (diagVerts.Length < (diagSegCount + 3) * 2)
                {
                    Array.Resize(ref diagVerts, diagVerts.Length + 6);
                }
                // draw wfire point
                diagVerts[diagSegCount * 2].Position = new Vector3(Settings.Waypoints[i].Pos + Vector2.UnitY, 0);
                diagVerts[diagSegCount * 2].Color = drawColour;
                diagVerts[diagSegCount * 2 + 1].Position = new Vector3(Settings.Waypoints[i].Pos + new Vector2(-1, -1), 0);
                diagVerts[diagSegCount * 2 + 1].Color = drawColour;
                diagSegCount++;
                diagVerts[diagSegCount * 2].Position = new Vector3(Settings.Waypoints[i].Pos + new Vector2(-1, -1), 0);
                diagVerts[diagSegCount * 2].Color = drawColour;
                diagVerts[diagSegCount * 2 + 1].Position = new Vector3(Settings.Waypoints[i].Pos + new Vector2(1, -1), 0);
                diagVerts[diagSegCount * 2 + 1].Color = drawColour;
                diagSegCount++;
                diagVerts[diagSegCount * 2].Position = new Vector3(Settings.Waypoints[i].Pos + new Vector2(1, -1), 0);
                diagVerts[diagSegCount * 2].Color = drawColour;
                diagVerts[diagSegCount * 2 + 1].Position = new Vector3(Settings.Waypoints[i].Pos + Vector2.UnitY, 0);
                diagVerts[diagSegCount * 2 + 1].Color = drawColour;
                diagSegCount++;
            }
        }

        /// <summary>
        /// Each waypoint is one editable point, and the index matches its position in
        /// Settings.Waypoints.
        /// </summary>
        public int EditablePointCount
        {
            get { return Settings.Waypoints.Count; }
        }

        public Vector2 GetEditablePoint(int i)
        {
            // Projects the waypoint at Z 0, with an identity world matrix, into screen coordinates
            // for the editor.
            Vector3 screenPos = Engine.Instance.Camera.Project(new Vector3(Settings.Waypoints[i].Pos, 0), Matrix.Identity);
            return VectorUtils.AsVec2(screenPos);
        }

        public void SetEditablePoint(int i, Vector2 newPos)
        {
            // Maps the edited screen position back into world space through the camera.
            Settings.Waypoints[i].Pos = Engine.Instance.Camera.Unproject(newPos);
        }
	}
}
