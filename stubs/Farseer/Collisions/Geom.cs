// Stand-in for Farseer Physics 2.x (no registry serves it): collision geometry on a body, its filters and contacts.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    [Flags]
    public enum CollisionCategory
    {
        None = 0,
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4,
        Cat4 = 8,
        Cat5 = 16,
        All = int.MaxValue,
    }

    public enum NarrowPhaseCollider
    {
        DistanceGrid,
        SAT,
    }

    public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);

    public struct Contact
    {
        public Vector2 Position;
        public Vector2 Normal;
    }

    public class ContactList : List<Contact>
    {
    }

    public struct AABB
    {
        public Vector2 Min;
        public Vector2 Max;

        internal bool Intersects(ref AABB other)
        {
            return Min.X <= other.Max.X && other.Min.X <= Max.X && Min.Y <= other.Max.Y && other.Min.Y <= Max.Y;
        }
    }

    /// <summary>
    /// A polygon fixed to a body. Its vertices are kept centred on their centroid, then placed at
    /// the offset (turned by the rotation offset) in the body's frame.
    /// </summary>
    public class Geom
    {
        public CollisionEventHandler OnCollision;

        internal Body body;
        internal PhysicsSimulator simulator;
        private readonly Vector2 offset;
        private readonly float rotationOffset;
        private readonly Vertices bodyVertices = new Vertices();
        private readonly Vertices worldVertices = new Vertices();
        private AABB aabb;
        private bool dirty = true;
        private Vector2 placedAt;
        private float placedRotation;

        public Geom(Body body, Vertices vertices, Vector2 offset, float rotationOffset)
        {
            this.body = body;
            this.offset = offset;
            this.rotationOffset = rotationOffset;
            SetVertices(vertices);
        }

        public CollisionCategory CollisionCategories { get; set; } = CollisionCategory.All;
        public CollisionCategory CollidesWith { get; set; } = CollisionCategory.All;
        public int CollisionGroup { get; set; }
        public bool CollisionEnabled { get; set; } = true;
        public bool IsSensor { get; set; }
        public float FrictionCoefficient { get; set; } = 0.2f;
        public float RestitutionCoefficient { get; set; }
        public object Tag { get; set; }

        public bool InSimulation
        {
            get { return simulator != null; }
        }

        public Vector2 Position
        {
            get { return body.GetWorldPosition(offset); }
        }

        public AABB AABB
        {
            get
            {
                Place();
                return aabb;
            }
        }

        public Vertices WorldVertices
        {
            get
            {
                Place();
                return worldVertices;
            }
        }

        public bool Collide(Vector2 point)
        {
            Place();
            return point.X >= aabb.Min.X && point.X <= aabb.Max.X && point.Y >= aabb.Min.Y && point.Y <= aabb.Max.Y &&
                worldVertices.IsInside(point);
        }

        public void SetVertices(Vertices vertices)
        {
            Vertices local = new Vertices(vertices);
            if (local.GetSignedArea() < 0f)
            {
                local.Reverse();
            }
            Vector2 centroid = local.GetCentroid();
            bodyVertices.Clear();
            foreach (Vector2 v in local)
            {
                bodyVertices.Add(offset + Body.Rotate(v - centroid, rotationOffset));
            }
            dirty = true;
        }

        /// <summary>Brings the world vertices and box up to date with the body, when it has moved
        /// (also when the game wrote the body's position field directly).</summary>
        internal void Place()
        {
            if (!dirty && placedAt == body.position && placedRotation == body.rotation)
            {
                return;
            }
            dirty = false;
            placedAt = body.position;
            placedRotation = body.rotation;
            worldVertices.Clear();
            aabb.Min = new Vector2(float.MaxValue);
            aabb.Max = new Vector2(float.MinValue);
            foreach (Vector2 v in bodyVertices)
            {
                Vector2 w = body.GetWorldPosition(v);
                worldVertices.Add(w);
                aabb.Min = Vector2.Min(aabb.Min, w);
                aabb.Max = Vector2.Max(aabb.Max, w);
            }
        }
    }

    public interface IBroadPhaseCollider
    {
        /// <summary>Hands every pair of simulated geoms whose boxes overlap to the simulator.</summary>
        void Update();
    }

    /// <summary>Sort and sweep along X over the boxes, then a Y check.</summary>
    public class SelectiveSweepCollider : IBroadPhaseCollider
    {
        private readonly PhysicsSimulator simulator;
        private readonly List<Geom> sorted = new List<Geom>();

        public SelectiveSweepCollider(PhysicsSimulator physicsSimulator)
        {
            simulator = physicsSimulator;
        }

        public void Update()
        {
            sorted.Clear();
            foreach (Geom geom in simulator.geomList)
            {
                if (geom.CollisionEnabled && geom.body.Enabled)
                {
                    geom.Place();
                    sorted.Add(geom);
                }
            }
            sorted.Sort((a, b) => a.AABB.Min.X.CompareTo(b.AABB.Min.X));
            for (int i = 0; i < sorted.Count; i++)
            {
                AABB box = sorted[i].AABB;
                for (int j = i + 1; j < sorted.Count; j++)
                {
                    AABB other = sorted[j].AABB;
                    if (other.Min.X > box.Max.X)
                    {
                        break;
                    }
                    if (box.Intersects(ref other))
                    {
                        simulator.Collide(sorted[i], sorted[j]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The contacts of one touching pair in one step, and their impulse response (sequential
    /// impulses with restitution and friction, then a positional push out of overlap).
    /// </summary>
    internal class Arbiter
    {
        private const float ContactMargin = 0.01f;
        private readonly Body bodyA;
        private readonly Body bodyB;
        private readonly ContactList contacts;
        private readonly Vector2 normal;
        private readonly float depth;
        private readonly float friction;
        private readonly float restitution;
        private float inverseMassA, inverseMassB, inverseInertiaA, inverseInertiaB;
        private Vector2[] armA, armB;
        private float[] normalMass, tangentMass, bias, normalImpulse, tangentImpulse;

        private Arbiter(Geom a, Geom b, ContactList contacts, Vector2 normal, float depth)
        {
            bodyA = a.body;
            bodyB = b.body;
            this.contacts = contacts;
            this.normal = normal;
            this.depth = depth;
            friction = (float)Math.Sqrt(a.FrictionCoefficient * b.FrictionCoefficient);
            restitution = Math.Max(a.RestitutionCoefficient, b.RestitutionCoefficient);
        }

        /// <summary>Finds the contacts (separating axes on the world outlines, which are taken as
        /// convex), runs both geoms' OnCollision and returns the arbiter when a response is due.</summary>
        internal static Arbiter Collide(Geom a, Geom b)
        {
            Vertices va = a.WorldVertices;
            Vertices vb = b.WorldVertices;
            float depth = float.MaxValue;
            Vector2 normal = Vector2.Zero;
            // Farseer's distance-grid narrow phase also handles concave geoms, but this stub runs
            // only separating-axis tests, whose result is exact only for convex outlines.
            if (!TestAxes(va, va, vb, ref depth, ref normal) || !TestAxes(vb, va, vb, ref depth, ref normal))
            {
                return null;
            }

            ContactList contacts = new ContactList();
            AddContacts(vb, va, normal, contacts);
            AddContacts(va, vb, normal, contacts);
            if (contacts.Count == 0)
            {
                // Edges cross with no vertex inside: use B's deepest vertex.
                Vector2 deepest = vb[0];
                foreach (Vector2 v in vb)
                {
                    if (Vector2.Dot(v, normal) < Vector2.Dot(deepest, normal))
                    {
                        deepest = v;
                    }
                }
                contacts.Add(new Contact { Position = deepest, Normal = normal });
            }

            bool accepted = true;
            if (a.OnCollision != null)
            {
                accepted &= a.OnCollision(a, b, contacts);
            }
            if (b.OnCollision != null)
            {
                accepted &= b.OnCollision(b, a, contacts);
            }
            if (!accepted)
            {
                contacts.Clear();
            }
            if (!accepted || a.IsSensor || b.IsSensor)
            {
                return null;
            }
            return new Arbiter(a, b, contacts, normal, depth);
        }

        /// <summary>Each vertex of one outline that lies inside the other, or within a small margin
        /// of it (so resting contacts keep both corners), becomes a contact.</summary>
        private static void AddContacts(Vertices vertices, Vertices outline, Vector2 normal, ContactList contacts)
        {
            foreach (Vector2 v in vertices)
            {
                float separation = float.MinValue;
                for (int i = 0; i < outline.Count && separation <= ContactMargin; i++)
                {
                    Vector2 edge = outline[(i + 1) % outline.Count] - outline[i];
                    float length = edge.Length();
                    if (length > 1e-6f)
                    {
                        separation = Math.Max(separation, Vertices.Cross(edge, outline[i] - v) / length);
                    }
                }
                if (separation <= ContactMargin)
                {
                    contacts.Add(new Contact { Position = v, Normal = normal });
                }
            }
        }

        /// <summary>Projects both outlines on the normals of one outline's edges; keeps the axis of
        /// least overlap, pointing from A to B. False when an axis separates them.</summary>
        private static bool TestAxes(Vertices edges, Vertices va, Vertices vb, ref float depth, ref Vector2 normal)
        {
            for (int i = 0; i < edges.Count; i++)
            {
                Vector2 edge = edges[(i + 1) % edges.Count] - edges[i];
                if (edge.LengthSquared() < 1e-12f)
                {
                    continue;
                }
                Vector2 axis = Vector2.Normalize(new Vector2(edge.Y, -edge.X));
                Project(va, axis, out float minA, out float maxA);
                Project(vb, axis, out float minB, out float maxB);
                float forward = maxA - minB;
                float backward = maxB - minA;
                if (forward <= 0f || backward <= 0f)
                {
                    return false;
                }
                if (forward < depth)
                {
                    depth = forward;
                    normal = axis;
                }
                if (backward < depth)
                {
                    depth = backward;
                    normal = -axis;
                }
            }
            return true;
        }

        private static void Project(Vertices vertices, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector2 v in vertices)
            {
                float d = Vector2.Dot(v, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        internal void PreStep()
        {
            inverseMassA = bodyA.IsMovable ? bodyA.inverseMass : 0f;
            inverseMassB = bodyB.IsMovable ? bodyB.inverseMass : 0f;
            inverseInertiaA = bodyA.IsMovable ? bodyA.inverseInertia : 0f;
            inverseInertiaB = bodyB.IsMovable ? bodyB.inverseInertia : 0f;
            int n = contacts.Count;
            armA = new Vector2[n];
            armB = new Vector2[n];
            normalMass = new float[n];
            tangentMass = new float[n];
            bias = new float[n];
            normalImpulse = new float[n];
            tangentImpulse = new float[n];
            Vector2 tangent = new Vector2(normal.Y, -normal.X);
            for (int i = 0; i < n; i++)
            {
                armA[i] = contacts[i].Position - bodyA.position;
                armB[i] = contacts[i].Position - bodyB.position;
                normalMass[i] = EffectiveMass(i, normal);
                tangentMass[i] = EffectiveMass(i, tangent);
                float approach = Vector2.Dot(RelativeVelocity(i), normal);
                bias[i] = approach < -0.5f ? -restitution * approach : 0f;
            }
        }

        internal void ApplyImpulse()
        {
            Vector2 tangent = new Vector2(normal.Y, -normal.X);
            for (int i = 0; i < contacts.Count; i++)
            {
                float vn = Vector2.Dot(RelativeVelocity(i), normal);
                float old = normalImpulse[i];
                normalImpulse[i] = Math.Max(old + normalMass[i] * (bias[i] - vn), 0f);
                Push(i, normal * (normalImpulse[i] - old));

                float vt = Vector2.Dot(RelativeVelocity(i), tangent);
                float limit = friction * normalImpulse[i];
                old = tangentImpulse[i];
                tangentImpulse[i] = MathHelper.Clamp(old - tangentMass[i] * vt, -limit, limit);
                Push(i, tangent * (tangentImpulse[i] - old));
            }
        }

        /// <summary>Moves the bodies apart along the normal by part of the overlap.</summary>
        internal void Separate()
        {
            float total = inverseMassA + inverseMassB;
            float amount = Math.Max(depth - 0.005f, 0f) * 0.5f;
            if (total <= 0f || amount <= 0f)
            {
                return;
            }
            bodyA.position -= normal * (amount * inverseMassA / total);
            bodyB.position += normal * (amount * inverseMassB / total);
        }

        private float EffectiveMass(int i, Vector2 direction)
        {
            float ra = Vertices.Cross(armA[i], direction);
            float rb = Vertices.Cross(armB[i], direction);
            float k = inverseMassA + inverseMassB + inverseInertiaA * ra * ra + inverseInertiaB * rb * rb;
            return k > 0f ? 1f / k : 0f;
        }

        private Vector2 RelativeVelocity(int i)
        {
            return VelocityAt(bodyB, armB[i]) - VelocityAt(bodyA, armA[i]);
        }

        private static Vector2 VelocityAt(Body body, Vector2 arm)
        {
            if (!body.IsMovable)
            {
                return Vector2.Zero;
            }
            return body.LinearVelocity + new Vector2(-body.AngularVelocity * arm.Y, body.AngularVelocity * arm.X);
        }

        private void Push(int i, Vector2 impulse)
        {
            bodyA.LinearVelocity -= impulse * inverseMassA;
            bodyA.AngularVelocity -= inverseInertiaA * Vertices.Cross(armA[i], impulse);
            bodyB.LinearVelocity += impulse * inverseMassB;
            bodyB.AngularVelocity += inverseInertiaB * Vertices.Cross(armB[i], impulse);
        }
    }
}
