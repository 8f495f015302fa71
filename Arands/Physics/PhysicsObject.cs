using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Arands.Physics
{
    /// <summary>The bodies and geoms of one object (e.g. one per character bone).</summary>
    public class PhysicsObject
    {
        public List<PhysicsElement> Elements = new List<PhysicsElement>();

        /// <summary>Given to every body and geom, so collision handlers can find the owner.</summary>
        public object Tag
        {
            set
            {
                foreach (PhysicsElement e in Elements)
                {
                    e.Body.Tag = value;
                    foreach (Geom g in e.Geoms)
                        g.Tag = value;
                }
            }
        }

        public void AddTo(PhysicsSimulator s)
        {
            foreach (PhysicsElement e in Elements)
                e.AddTo(s);
        }

        public void RemoveFrom(PhysicsSimulator s)
        {
            foreach (PhysicsElement e in Elements)
                e.RemoveFrom(s);
        }

        /// <summary>Moves the bodies so the object's origin is at p, each keeping its offset.</summary>
        public void SetPosition(Vector2 p)
        {
            foreach (PhysicsElement e in Elements)
                e.Body.Position = p + e.Offset;
        }

        public void ResetDynamics()
        {
            foreach (PhysicsElement e in Elements)
                e.Body.ResetDynamics();
        }
    }

    /// <summary>A body with its geoms.</summary>
    public class PhysicsElement
    {
        public Body Body;
        public List<Geom> Geoms = new List<Geom>();
        /// <summary>Index of the character bone the body drives; negative for none.</summary>
        public int IdTag;
        /// <summary>The body's position relative to its object's origin.</summary>
        public Vector2 Offset;

        public bool Enabled
        {
            get { return Body.Enabled; }
            set { Body.Enabled = value; }
        }

        public void AddTo(PhysicsSimulator s)
        {
            s.Add(Body);
            foreach (Geom g in Geoms)
                s.Add(g);
        }

        public void RemoveFrom(PhysicsSimulator s)
        {
            s.Remove(Body);
            foreach (Geom g in Geoms)
                s.Remove(g);
        }
    }

    public class PhysicsObjectSettings
    {
        public List<PhysicsElementSettings> Elements = new List<PhysicsElementSettings>();

        /// <summary>New bodies and geoms with the object's origin at pos, not yet in a simulator.</summary>
        public PhysicsObject CreateObject(Vector2 pos)
        {
            PhysicsObject o = new PhysicsObject();
            foreach (PhysicsElementSettings e in Elements)
                o.Elements.Add(e.CreateElement(pos));
            return o;
        }
    }

    public class PhysicsElementSettings
    {
        [ContentSerializer(Optional = true)]
        public int IdTag = -1;
        public BodyContent Body = new BodyContent();
        public List<GeomContent> Geoms = new List<GeomContent>();

        /// <summary>A new body at pos plus the body offset, with polygon geoms; not yet in a simulator.</summary>
        public PhysicsElement CreateElement(Vector2 pos)
        {
            var body = BodyFactory.Instance.CreateBody(null, Body.Mass, Body.MomentOfInertia);
            body.Position = pos + Body.Offset;
            body.IsStatic = Body.IsStatic;
            PhysicsElement e = new PhysicsElement { Body = body, IdTag = IdTag, Offset = Body.Offset };
            foreach (GeomContent g in Geoms)
            {
                Geom geom = GeomFactory.Instance.CreatePolygonGeom(null, body, new Vertices(g.Verts), g.Offset, 0, 0.1f);
                geom.FrictionCoefficient = g.FrictionCoefficient;
                geom.RestitutionCoefficient = g.RestitutionCoefficient;
                e.Geoms.Add(geom);
            }
            return e;
        }
    }

    public class BodyContent
    {
        /// <summary>Position relative to the object's origin.</summary>
        [ContentSerializer(Optional = true)]
        public Vector2 Offset;
        [ContentSerializer(Optional = true)]
        public float Mass = 1, MomentOfInertia = 1;
        [ContentSerializer(Optional = true)]
        public bool IsStatic;
    }

    public class GeomContent
    {
        /// <summary>Polygon corners; the geom is centred on their centroid.</summary>
        public Vector2[] Verts;
        /// <summary>Where the centroid sits relative to the body.</summary>
        [ContentSerializer(Optional = true)]
        public Vector2 Offset;
        [ContentSerializer(Optional = true)]
        public float FrictionCoefficient = 0.2f, RestitutionCoefficient;
    }
}
