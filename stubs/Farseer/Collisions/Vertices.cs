// Stand-in for Farseer Physics 2.x (no registry serves it): polygon vertices, convex decomposition and segment tests.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    public class Vertices : List<Vector2>
    {
        public Vertices()
        {
        }

        public Vertices(IEnumerable<Vector2> vertices)
            : base(vertices)
        {
        }

        /// <summary>Area centroid; the plain average when the polygon has no area.</summary>
        public Vector2 GetCentroid()
        {
            float area = 0f;
            Vector2 sum = Vector2.Zero;
            for (int i = 0; i < Count; i++)
            {
                Vector2 a = this[i];
                Vector2 b = this[(i + 1) % Count];
                float cross = Cross(a, b);
                area += cross;
                sum += (a + b) * cross;
            }
            if (Math.Abs(area) < 1e-6f)
            {
                Vector2 average = Vector2.Zero;
                foreach (Vector2 v in this)
                {
                    average += v;
                }
                return Count > 0 ? average / Count : average;
            }
            return sum / (3f * area);
        }

        /// <summary>Unit normal of the edge from vertex index to the next one; it points outward for
        /// counter-clockwise polygons (Y up).</summary>
        public Vector2 GetEdgeNormal(int index)
        {
            Vector2 edge = this[(index + 1) % Count] - this[index];
            Vector2 normal = new Vector2(edge.Y, -edge.X);
            normal.Normalize();
            return normal;
        }

        internal float GetSignedArea()
        {
            float area = 0f;
            for (int i = 0; i < Count; i++)
            {
                area += Cross(this[i], this[(i + 1) % Count]);
            }
            return area * 0.5f;
        }

        /// <summary>Moment of inertia of a uniform polygon of unit mass about its centroid.</summary>
        internal float GetMomentOfInertia()
        {
            Vector2 centroid = GetCentroid();
            float numerator = 0f;
            float denominator = 0f;
            for (int i = 0; i < Count; i++)
            {
                Vector2 a = this[i] - centroid;
                Vector2 b = this[(i + 1) % Count] - centroid;
                float cross = Math.Abs(Cross(a, b));
                numerator += cross * (Vector2.Dot(a, a) + Vector2.Dot(a, b) + Vector2.Dot(b, b));
                denominator += cross;
            }
            return denominator > 0f ? numerator / (6f * denominator) : 1f;
        }

        /// <summary>Crossing-number test, so concave outlines work too.</summary>
        internal bool IsInside(Vector2 point)
        {
            bool inside = false;
            for (int i = 0, j = Count - 1; i < Count; j = i++)
            {
                Vector2 a = this[i];
                Vector2 b = this[j];
                if ((a.Y > point.Y) != (b.Y > point.Y) &&
                    point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }
    }

    public static class Polygon
    {
        /// <summary>Splits a simple polygon (either winding) into at most maxPolys convex
        /// counter-clockwise parts: ear-clipping triangulation, then neighbouring parts are merged
        /// while the result stays convex.</summary>
        public static Vertices[] DecomposeVertices(Vertices vertices, int maxPolys)
        {
            Vertices points = new Vertices();
            foreach (Vector2 v in vertices)
            {
                if (points.Count == 0 || Vector2.DistanceSquared(points[points.Count - 1], v) > 1e-10f)
                {
                    points.Add(v);
                }
            }
            if (points.Count > 1 && Vector2.DistanceSquared(points[0], points[points.Count - 1]) <= 1e-10f)
            {
                points.RemoveAt(points.Count - 1);
            }
            if (points.GetSignedArea() < 0f)
            {
                points.Reverse();
            }

            List<List<int>> parts = Triangulate(points);
            for (int i = 0; i < parts.Count; i++)
            {
                for (int j = i + 1; j < parts.Count; j++)
                {
                    List<int> merged = TryMerge(parts[i], parts[j], points);
                    if (merged != null)
                    {
                        parts[i] = merged;
                        parts.RemoveAt(j);
                        j = i;
                    }
                }
            }

            Vertices[] result = new Vertices[Math.Min(parts.Count, maxPolys)];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new Vertices();
                foreach (int index in parts[i])
                {
                    result[i].Add(points[index]);
                }
            }
            return result;
        }

        private static List<List<int>> Triangulate(Vertices points)
        {
            List<List<int>> triangles = new List<List<int>>();
            List<int> ring = new List<int>();
            for (int i = 0; i < points.Count; i++)
            {
                ring.Add(i);
            }

            int at = 0;
            int misses = 0;
            while (ring.Count > 3 && misses < ring.Count)
            {
                at %= ring.Count;
                int a = ring[(at + ring.Count - 1) % ring.Count];
                int b = ring[at];
                int c = ring[(at + 1) % ring.Count];
                float turn = Vertices.Cross(points[b] - points[a], points[c] - points[b]);
                if (Math.Abs(turn) < 1e-9f)
                {
                    // A collinear vertex adds no area: drop it.
                    ring.RemoveAt(at);
                    misses = 0;
                }
                else if (turn > 0f && IsEar(points, ring, a, b, c))
                {
                    triangles.Add(new List<int> { a, b, c });
                    ring.RemoveAt(at);
                    misses = 0;
                }
                else
                {
                    at++;
                    misses++;
                }
            }
            // The last triangle, or what is left if no ear was found (a self-touching outline).
            if (ring.Count >= 3)
            {
                triangles.Add(ring);
            }
            return triangles;
        }

        private static bool IsEar(Vertices points, List<int> ring, int a, int b, int c)
        {
            foreach (int i in ring)
            {
                Vector2 p = points[i];
                if (i == a || i == b || i == c || p == points[a] || p == points[b] || p == points[c])
                {
                    continue;
                }
                if (Vertices.Cross(points[b] - points[a], p - points[a]) >= 0f &&
                    Vertices.Cross(points[c] - points[b], p - points[b]) >= 0f &&
                    Vertices.Cross(points[a] - points[c], p - points[c]) >= 0f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Joins two parts along a shared edge if the union is convex, else null.</summary>
        private static List<int> TryMerge(List<int> p, List<int> q, Vertices points)
        {
            for (int k = 0; k < p.Count; k++)
            {
                int from = p[k];
                int to = p[(k + 1) % p.Count];
                int l = q.IndexOf(to);
                if (l < 0 || q[(l + 1) % q.Count] != from)
                {
                    continue;
                }
                List<int> merged = new List<int>();
                for (int i = 1; i <= p.Count; i++)
                {
                    merged.Add(p[(k + i) % p.Count]);
                }
                for (int i = 2; i < q.Count; i++)
                {
                    merged.Add(q[(l + i) % q.Count]);
                }
                for (int i = 0; i < merged.Count; i++)
                {
                    Vector2 a = points[merged[i]];
                    Vector2 b = points[merged[(i + 1) % merged.Count]];
                    Vector2 c = points[merged[(i + 2) % merged.Count]];
                    if (Vertices.Cross(b - a, c - b) < -1e-9f)
                    {
                        return null;
                    }
                }
                return merged;
            }
            return null;
        }
    }

    public static class CollisionHelper
    {
        /// <summary>Appends where the segment crosses the edges of the geom's world outline.</summary>
        public static void LineSegmentGeomIntersect(ref Vector2 point1, ref Vector2 point2, Geom geom, bool detectUsingAABB,
            ref List<Vector2> intersectionPoints)
        {
            if (detectUsingAABB)
            {
                AABB box = geom.AABB;
                if (Math.Max(point1.X, point2.X) < box.Min.X || Math.Min(point1.X, point2.X) > box.Max.X ||
                    Math.Max(point1.Y, point2.Y) < box.Min.Y || Math.Min(point1.Y, point2.Y) > box.Max.Y)
                {
                    return;
                }
            }

            Vertices vertices = geom.WorldVertices;
            Vector2 r = point2 - point1;
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector2 a = vertices[i];
                Vector2 s = vertices[(i + 1) % vertices.Count] - a;
                float denominator = Vertices.Cross(r, s);
                if (Math.Abs(denominator) < 1e-12f)
                {
                    continue;
                }
                float t = Vertices.Cross(a - point1, s) / denominator;
                float u = Vertices.Cross(a - point1, r) / denominator;
                if (t >= 0f && t <= 1f && u >= 0f && u <= 1f)
                {
                    intersectionPoints.Add(point1 + t * r);
                }
            }
        }
    }
}
