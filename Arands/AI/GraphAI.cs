/*
 * Builds a directed graph of positions and finds shortest paths over it with A* search. GraphAI
 * owns the nodes, keyed by their exact position, while each Node keeps its own list of outgoing
 * edges. PathAI is given two nodes, typically from GetNode or GetClosestNode, and after Initialize
 * a single ContinueSearch call runs the whole search and fills PathNodes. Path cost is the summed
 * straight-line length of the edges taken, and the straight-line distance to the goal serves as
 * the heuristic.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Arands.AI
{
    public class Node
    {
        public Vector3 Position;
        internal readonly List<Node> Edges = new List<Node>();
    }

    /// <summary>A navigation graph of positions joined by edges.</summary>
    public class GraphAI
    {
        readonly Dictionary<Vector3, Node> nodes = new Dictionary<Vector3, Node>();

        public Node AddNode(Vector3 p)
        {
            Node n = new Node { Position = p };
            // Adding a second node at the same position replaces the first in the lookup, but
            // nodes already joined to the old one still point at it through their edges.
            nodes[p] = n;
            return n;
        }

        public void AddEdge(Node a, Node b, bool bidirectional)
        {
            // Edges are not deduplicated, so adding the same edge twice lists the neighbour twice
            // and the search simply evaluates it twice.
            a.Edges.Add(b);
            if (bidirectional)
                b.Edges.Add(a);
        }

        /// <summary>The node at exactly p, or null.</summary>
        public Node GetNode(Vector3 p)
        {
            Node n;
            nodes.TryGetValue(p, out n);
            return n;
        }

        public Node GetClosestNode(Vector3 p)
        {
            Node best = null;
            // Squared distances give the same ordering as real distances without a square root; an
            // empty graph returns null, and on a tie the first node in dictionary order is kept.
            float bestDist = float.MaxValue;
            foreach (Node n in nodes.Values)
            {
                float d = Vector3.DistanceSquared(n.Position, p);
                if (d < bestDist)
                {
                    best = n;
                    bestDist = d;
                }
            }
            return best;
        }
    }

    public class PathNode
    {
        public Node Node;
    }

    /// <summary>
    /// A* search over a GraphAI. Initialize sets the ends; ContinueSearch runs the search, after
    /// which IsComplete is set and PathNodes holds the path from start to goal (empty when there is
    /// no path).
    /// </summary>
    public class PathAI
    {
        GraphAI graph;
        Node from, to;

        public bool IsComplete;
        public List<PathNode> PathNodes = new List<PathNode>();

        public void Initialize(GraphAI g, Node from, Node to)
        {
            graph = g;
            this.from = from;
            this.to = to;
            IsComplete = false;
            PathNodes.Clear();
        }

        public void ContinueSearch()
        {
            // The whole search finishes in this call, so IsComplete is set first; a null end
            // leaves the path empty but still complete.
            IsComplete = true;
            if (from == null || to == null)
                return;
            Dictionary<Node, Node> cameFrom = new Dictionary<Node, Node>();
            Dictionary<Node, float> cost = new Dictionary<Node, float> { { from, 0 } };
            PriorityQueue<Node, float> open = new PriorityQueue<Node, float>();
            // Queue priority is cost so far plus straight-line distance to the goal; the start has
            // cost 0.
            open.Enqueue(from, Vector3.Distance(from.Position, to.Position));
            while (open.Count > 0)
            {
                // A node can be queued several times with older, higher priorities; expanding a
                // stale copy changes nothing because every neighbour already has a cost no greater
                // than the one computed from it.
                Node n = open.Dequeue();
                if (n == to)
                {
                    // Walks cameFrom back from the goal, inserting at the front so the list runs
                    // start to goal: for A to B to C it inserts C, then B, then A below; when from
                    // equals to the loop runs zero times and the path is just that node.
                    for (Node p = to; p != from; p = cameFrom[p])
                        PathNodes.Insert(0, new PathNode { Node = p });
                    PathNodes.Insert(0, new PathNode { Node = from });
                    return;
                }
                foreach (Node next in n.Edges)
                {
                    float c = cost[n] + Vector3.Distance(n.Position, next.Position);
                    float old;
                    // Only a strictly cheaper cost replaces the known one; because costs are never
                    // negative, the start at cost 0 never gets a cameFrom entry, which is what
                    // ends the backward walk.
                    if (cost.TryGetValue(next, out old) && old <= c)
                        continue;
                    cost[next] = c;
                    cameFrom[next] = n;
                    // If the queue empties without reaching the goal, PathNodes stays empty.
                    open.Enqueue(next, c + Vector3.Distance(next.Position, to.Position));
                }
            }
        }
    }

    /// <summary>A 2D curve through points (EnemyNecro keeps one, unused).</summary>
    public class Curve2D
    {
    }
}
