// Stand-in for Farseer Physics 2.x (no registry serves it): factories that build bodies and geoms.
using System;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Factories
{
    public class BodyFactory
    {
        public static readonly BodyFactory Instance = new BodyFactory();

        /// <summary>Adds the body to the simulator when one is given.</summary>
        public Body CreateBody(PhysicsSimulator physicsSimulator, float mass, float momentOfInertia)
        {
            Body body = new Body();
            body.Mass = mass;
            body.MomentOfInertia = momentOfInertia;
            physicsSimulator?.Add(body);
            return body;
        }

        public Body CreateCircleBody(float radius, float mass)
        {
            return CreateBody(null, mass, 0.5f * mass * radius * radius);
        }

        public Body CreatePolygonBody(PhysicsSimulator physicsSimulator, Vertices vertices, float mass)
        {
            return CreateBody(physicsSimulator, mass, mass * vertices.GetMomentOfInertia());
        }
    }

    public class GeomFactory
    {
        public static readonly GeomFactory Instance = new GeomFactory();

        /// <summary>A regular polygon with the given number of edges; not added to a simulator.</summary>
        public Geom CreateCircleGeom(Body body, float radius, int numberOfEdges)
        {
            Vertices vertices = new Vertices();
            for (int i = 0; i < numberOfEdges; i++)
            {
                double angle = MathHelper.TwoPi * i / numberOfEdges;
                vertices.Add(new Vector2(radius * (float)Math.Cos(angle), radius * (float)Math.Sin(angle)));
            }
            return new Geom(body, vertices, Vector2.Zero, 0f);
        }

        public Geom CreatePolygonGeom(PhysicsSimulator physicsSimulator, Body body, Vertices vertices, float collisionGridSize)
        {
            return CreatePolygonGeom(physicsSimulator, body, vertices, Vector2.Zero, 0f, collisionGridSize);
        }

        /// <summary>The vertices are centred on their centroid and placed at offset on the body;
        /// the geom is added to the simulator when one is given. The grid size has no use here.</summary>
        public Geom CreatePolygonGeom(PhysicsSimulator physicsSimulator, Body body, Vertices vertices, Vector2 offset,
            float rotationOffset, float collisionGridSize)
        {
            Geom geom = new Geom(body, vertices, offset, rotationOffset);
            physicsSimulator?.Add(geom);
            return geom;
        }
    }
}
