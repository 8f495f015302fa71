// Stand-in for Farseer Physics 2.x (no registry serves it): the simulator that owns bodies and geoms and steps them.
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics
{
    public class PhysicsSimulator
    {
        /// <summary>
        /// The impulse iteration count is fixed at ten in this stub, while Farseer's simulator
        /// exposes it as a settable Iterations property.
        /// </summary>
        private const int Iterations = 10;

        internal readonly List<Body> bodyList = new List<Body>();
        internal readonly List<Geom> geomList = new List<Geom>();
        private readonly List<KeyValuePair<object, bool>> pending = new List<KeyValuePair<object, bool>>();
        private readonly List<Arbiter> arbiters = new List<Arbiter>();

        public PhysicsSimulator(Vector2 gravity)
        {
            Gravity = gravity;
            BroadPhaseCollider = new SelectiveSweepCollider(this);
        }

        /// <summary>Only separating axes are implemented; the setting is kept for the callers.</summary>
        public static NarrowPhaseCollider NarrowPhaseCollider { get; set; } = NarrowPhaseCollider.SAT;

        public Vector2 Gravity { get; set; }
        public IBroadPhaseCollider BroadPhaseCollider { get; set; }

        // Adds and removes wait in order for ProcessAddedAndRemoved, so they are safe from inside
        // collision callbacks; the last request for an object wins.
        public void Add(Body body)
        {
            pending.Add(new KeyValuePair<object, bool>(body, true));
        }

        public void Add(Geom geom)
        {
            pending.Add(new KeyValuePair<object, bool>(geom, true));
        }

        public void Remove(Body body)
        {
            pending.Add(new KeyValuePair<object, bool>(body, false));
        }

        public void Remove(Geom geom)
        {
            pending.Add(new KeyValuePair<object, bool>(geom, false));
        }

        public void ProcessAddedAndRemoved()
        {
            foreach (KeyValuePair<object, bool> item in pending)
            {
                if (item.Key is Body body)
                {
                    if (item.Value && body.simulator != this)
                    {
                        body.simulator = this;
                        bodyList.Add(body);
                    }
                    else if (!item.Value && body.simulator == this)
                    {
                        body.simulator = null;
                        bodyList.Remove(body);
                    }
                }
                else
                {
                    Geom geom = (Geom)item.Key;
                    if (item.Value && geom.simulator != this)
                    {
                        geom.simulator = this;
                        geomList.Add(geom);
                    }
                    else if (!item.Value && geom.simulator == this)
                    {
                        geom.simulator = null;
                        geomList.Remove(geom);
                    }
                }
            }
            pending.Clear();
        }

        public void Update(float dt)
        {
            ProcessAddedAndRemoved();
            foreach (Body body in bodyList)
            {
                body.IntegrateVelocity(Gravity, dt);
            }

            arbiters.Clear();
            BroadPhaseCollider.Update();
            foreach (Arbiter arbiter in arbiters)
            {
                arbiter.PreStep();
            }
            for (int i = 0; i < Iterations; i++)
            {
                foreach (Arbiter arbiter in arbiters)
                {
                    arbiter.ApplyImpulse();
                }
            }
            foreach (Arbiter arbiter in arbiters)
            {
                arbiter.Separate();
            }

            foreach (Body body in bodyList)
            {
                body.IntegratePosition(dt);
            }
        }

        /// <summary>Called by the broad phase for two geoms whose boxes overlap: applies the pair
        /// filter, then the narrow phase.</summary>
        internal void Collide(Geom a, Geom b)
        {
            Body bodyA = a.body;
            Body bodyB = b.body;
            if (bodyA == bodyB || !bodyA.Enabled || !bodyB.Enabled || !a.CollisionEnabled || !b.CollisionEnabled ||
                (bodyA.IsStatic && bodyB.IsStatic) ||
                (a.CollisionGroup != 0 && a.CollisionGroup == b.CollisionGroup) ||
                ((a.CollisionCategories & b.CollidesWith) == CollisionCategory.None &&
                 (b.CollisionCategories & a.CollidesWith) == CollisionCategory.None))
            {
                return;
            }
            Arbiter arbiter = Arbiter.Collide(a, b);
            if (arbiter != null)
            {
                arbiters.Add(arbiter);
            }
        }
    }
}
