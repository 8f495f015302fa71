/*
 * Builds a navigation graph over the level's platform geometry and runs a path search across it.
 * Initialize reads the level from the parent screen, then lays a padded grid of air nodes over the
 * platforms' combined bounds, skipping points inside any geometry and linking each free point to
 * its free neighbours. The grid's two opposite corner nodes become the start and goal of a PathAI
 * search. GenerateGroundNodes instead walks platform outlines and places chained nodes just above
 * upward-facing edges; Initialize does not call it. Graph, level and the corner fields are the
 * state both generators share, so Initialize must run before either.
 */
using System;
using Arands.AI;
using Arands.Core;
using Microsoft.Xna.Framework;

namespace Throng
{
    class EnemyAIManager : Component
    {
        /// <summary>
        /// Set in Initialize from ParentScreen; both generators read Platforms and PhysicsSim2D
        /// through it, so they can only run after Initialize.
        /// </summary>
        LevelScreen level;
        public GraphAI Graph = new GraphAI();

        /// <summary>
        /// An edge counts as walkable ground when its normal's Y exceeds this; for a unit normal,
        /// 0.8 admits edges tilted up to about 37 degrees from flat.
        /// </summary>
        public float UpnessThreshold = 0.8f;
        /// <summary>
        /// Vertical offset placing ground nodes above the surface vertex rather than on it.
        /// </summary>
        public float GroundNodeHeight = 1.0f;
        /// <summary>
        /// Filled by GenerateAirNodes from grid indices (0,0) and (nx-1, ny-1), then used as the
        /// search endpoints in Initialize.
        /// </summary>
        Node firstCorner;
        Node lastCorner;

        public EnemyAIManager()
            : base()
        {
            Name = "AI";
        }

        public override void Initialize()
        {
            base.Initialize();
            level = (LevelScreen)ParentScreen;
            // Brings pending physics additions and removals into effect before any platform
            // geometry is read.
            level.PhysicsSim2D.ProcessAddedAndRemoved();

            // Grid spacing 4 units, with 10 units of padding around the platforms on every side.
            GenerateAirNodes(4, 10f);

            PathAI mypath = new PathAI();
            mypath.Initialize(Graph, firstCorner, lastCorner);
            mypath.ContinueSearch();
        }

        public void GenerateGroundNodes()
        {
            bool first = true;
            Node prev = null;
            Node cur = null;

            // Starts at UnitY, so the first prevNormal is straight up; at i == 0 of later outlines
            // prevNormal holds the last normal of the previous outline.
            Vector2 normal = Vector2.UnitY;
            Vector2 prevNormal = Vector2.Zero;
            foreach (var group in level.Platforms)
            {
                foreach (var geom in group.Geoms)
                {
                    var verts = geom.WorldVertices;
                    // Each outline starts a new run, and its closing edge (last vertex back to the
                    // first) is walked too.
                    first = true;
                    prev = null;
                    for (var i = 0; i < verts.Count; i++)
                    {
                        // prevNormal keeps the previous edge's normal so a change in slope can be
                        // spotted.
                        prevNormal = normal;
                        normal = verts.GetEdgeNormal(i);
                        Vector2 next = verts[(i + 1) % verts.Count];
                        // Upward edge: a new run first places a node at the edge's start vertex,
                        // then every upward edge adds one at its end vertex, each linked to the
                        // previous node. Three consecutive upward edges A-B, B-C, C-D give nodes
                        // A, B, C, D and links A-B, B-C, C-D.
                        if (normal.Y > UpnessThreshold)
                        {
                            if (first)
                            {
                                cur = Graph.AddNode(new Vector3(verts[i].X, verts[i].Y + GroundNodeHeight, 0));
                                if (prev != null)
                                    Graph.AddEdge(prev, cur, true);

                                first = false;
                                prev = cur;
                            }

                            cur = Graph.AddNode(new Vector3(next.X, next.Y + GroundNodeHeight, 0));
                            if (prev != null)
                                Graph.AddEdge(prev, cur, true);

                            prev = cur;
                            continue;
                        }
                        else
                        {
                            // Both this edge and the previous one face upward but too steeply to
                            // walk, and they lean opposite ways; a lone, unlinked node is placed
                            // at this edge's end vertex.
                            if (normal.Y > 0 && prevNormal.Y > 0 && prevNormal.Y < UpnessThreshold && Math.Sign(normal.X) != Math.Sign(prevNormal.X))
                            {
                                Graph.AddNode(new Vector3(next.X, next.Y + GroundNodeHeight, 0));
                            }

                            // A non-walkable edge ends the run, so the next upward edge starts a
                            // fresh chain not linked to the previous one.
                            first = true;
                            prev = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grid points step by gridSize from the padded minimum. Example: platforms spanning x 0 to
        /// 40, boundary 10, gridSize 4 give min -10, max 50, nx = 60/4 + 1 = 16 columns at -10, -6,
        /// ..., 50.
        /// </summary>
        public void GenerateAirNodes(float gridSize, float boundary)
        {
            level.PhysicsSim2D.ProcessAddedAndRemoved();
            // Start at the opposite extremes so the first geom's AABB sets both bounds.
            Vector2 min = new Vector2(float.MaxValue);
            Vector2 max = new Vector2(float.MinValue);

            foreach (var group in level.Platforms)
            {
                foreach (var geom in group.Geoms)
                {
                    min = Vector2.Min(min, geom.AABB.Min);
                    max = Vector2.Max(max, geom.AABB.Max);
                }
            }
            min -= new Vector2(boundary);
            max += new Vector2(boundary);

            Vector2 v = min;
            // The +1 includes both end points; the cast truncates, so when the span isn't a
            // multiple of gridSize the last column falls short of max.
            int nx = (int)((max.X - min.X) / gridSize) + 1;
            int ny = (int)((max.Y - min.Y) / gridSize) + 1;

            for (var ix = 0; ix < nx; ix++)
            {
                for (var iy = 0; iy < ny; iy++)
                {
                    v = min + new Vector2(ix * gridSize, iy * gridSize);

                    bool isBlocked = false;
                    foreach (var group in level.Platforms)
                    {
                        foreach (var geom in group.Geoms)
                        {
                            // A point inside any geom blocks it; the two breaks stop scanning once
                            // one hit is found.
                            if (geom.Collide(v))
                            {
                                isBlocked = true;
                                break;
                            }
                        }

                        if (isBlocked)
                            break;
                    }

                    if (!isBlocked)
                    {
                        Node n = Graph.AddNode(new Vector3(v, 0));
                        // Corner nodes are kept only when those corners are unblocked; otherwise
                        // firstCorner or lastCorner keep their earlier value, which may be null.
                        if (ix == 0 && iy == 0)
                            firstCorner = n;
                        else if (ix == nx - 1 && iy == ny - 1)
                            lastCorner = n;


                        // Each node links only to neighbours already visited (ix-1 columns, or
                        // lower iy in this column), so every grid edge is added once. GetNode has
                        // to match the exact position, so the neighbour's is computed from its
                        // indices as it was; a blocked neighbour returns null and gets no edge.
                        if (ix > 0 && iy > 0)
                        {
                            Node neighbour = Graph.GetNode(new Vector3(min + new Vector2((ix - 1) * gridSize, (iy - 1) * gridSize), 0));
                            if (neighbour != null)
                                Graph.AddEdge(n, neighbour, true);
                        }

                        if (ix > 0)
                        {
                            Node neighbour = Graph.GetNode(new Vector3(min + new Vector2((ix - 1) * gridSize, iy * gridSize), 0));
                            if (neighbour != null)
                                Graph.AddEdge(n, neighbour, true);
                        }

                        if (iy > 0)
                        {
                            Node neighbour = Graph.GetNode(new Vector3(min + new Vector2(ix * gridSize, (iy - 1) * gridSize), 0));
                            if (neighbour != null)
                                Graph.AddEdge(n, neighbour, true);
                        }

                        // With the diagonal above, this links both diagonals back to the previous
                        // column, which is complete, giving eight-way connectivity across the
                        // grid.
                        if (ix > 0 && iy < ny - 1)
                        {
                            Node neighbour = Graph.GetNode(new Vector3(min + new Vector2((ix - 1) * gridSize, (iy + 1) * gridSize), 0));
                            if (neighbour != null)
                                Graph.AddEdge(n, neighbour, true);
                        }

                    }
                }
            }
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
