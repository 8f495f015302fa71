/*
 * Defines settings for a textured quad component and for debris built on it. QuadSettings.Read
 * first lets the base class read its own fields, then reads the quad, position, rotation and
 * physics settings in that order, which must match the order they were written to the content
 * stream.
 */
namespace Throng
{
    using System.Collections.Generic;
    using Arands.Core;
    using Arands.Physics;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;

    public class QuadSettings : ComponentSettings
    {
        public QuadSettings()
        {
            this.ClassName = "Throng.ThrongQuadComponent";
        }

        public TexturedQuad Quad;

        [ContentSerializer(Optional = true)]
        public Vector3 Position = Vector3.Zero;

        [ContentSerializer(Optional = true)]
        public float Rotation;

        [ContentSerializer(Optional = true)]
        public PhysicsElementSettings PhysicsSettings;

        public override void Read(ContentReader input)
        {
            base.Read(input);
            this.Quad = input.ReadObject<TexturedQuad>();
            this.Position = input.ReadVector3();
            this.Rotation = input.ReadSingle();
            this.PhysicsSettings = input.ReadObject<PhysicsElementSettings>();
        }
    }

    public class DebrisSettings : QuadSettings
    {
        public DebrisSettings()
        {
            // Runs after the QuadSettings constructor, so a DebrisSettings ends up with this
            // ClassName rather than the quad one.
            this.ClassName = "Throng.Debris";
        }

        [ContentSerializer(Optional = true)]
        public float Life = 2f;

        [ContentSerializer(Optional = true)]
        public List<ParticleType> TrailParticles = new List<ParticleType>(4);
    }
}
