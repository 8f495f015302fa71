using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Arands.Core;

namespace Throng
{
    public class ProjectileSettings : ComponentSettings
    {

        /// <summary>
        /// Possibly null character file with animation variant.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public string CharacterFile;

        /// <summary>
        /// For character projectiles, this specifies where the composed image in the
        /// characterFile has to be cropped to form the bullet image. This should
        /// not be a large image.
        /// This may be null if the projectile is not a character based bullet.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public TexturedQuad Quad;

        /// <summary>
        /// True if the projectile should explode on
        /// solid collision or when it finished its life.
        /// This will affect explode emitters if there are any.
        /// If false, explode particle emitters won't be created.
        /// </summary>
        public bool Explode;

        /// <summary>
        /// True if the projectile bounces on collisions like a ball.
        /// Explosion is then ignored
        /// </summary>
        public bool CanBounce;

        /// <summary>
        /// The coefficient of restitution (or bounciness)
        /// for bouncing projectiles.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public float Bounciness;

        /// <summary>
        /// Name of the bounce sound when projectile collides
        /// </summary>
        [ContentSerializer(Optional=true)]
        public string BounceSound;

        /// <summary>
        /// The amount of speed that will be lost after a collision
        /// </summary>
        [ContentSerializer(Optional=true)]
        public float Friction;

        /// <summary>
        /// The damage a projectile does when coliding
        /// with an enemy or with a player.
        /// </summary>
        public float Damage = 10;

        [ContentSerializer(Optional = true)]
        public float DamageDistanceFactor = 2;

        /// <summary>
        /// The collision radius in meters
        /// used for objects.
        /// </summary>
        public float Radius = 0.1f;

        /// <summary>
        /// Doesn't work for backfacing orientation
        /// </summary>
        public int NumVerts = 3;

        /// <summary>
        /// The mass or "weight" of the collidable object.
        /// Used for interaction with players.
        /// </summary>
        public float Mass = 1;

        /// <summary>
        /// The time the projectile will exist in seconds.
        /// Or the time minimum to live before an explosion.
        /// </summary>
        public float MaxLife = 2;

        /// <summary>
        /// Whether the projectile may be affected by
        /// Arands.Core.CameraManager.Gravity.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public bool IgnoreGravity = true;

        /// <summary>
        /// Is this projectile causing any collisions with enemies or not.
        /// If it is de-activated as often as possible, it will perform
        /// slightly better.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public int EnemyCollisions = 1;


        [ContentSerializer(Optional = true)]
        public List<ParticleEmitterSettings> TrailEmitterFiles = new List<ParticleEmitterSettings>();

        [ContentSerializer(Optional = true)]
        public List<ParticleEmitterSettings> ExplodeEmitterFiles = new List<ParticleEmitterSettings>();
        public ProjectileSettings()
        {
            ClassName = "Throng.Projectile";
        }

        /// <summary>
        /// Fields are read in a fixed order that must match the order the content writer emitted
        /// them; reordering or inserting a read here shifts every later value, including those read
        /// by derived settings.
        /// </summary>
        public override void Read(ContentReader input)
        {
            // The base fields come first in the stream, so derived classes call base.Read before
            // reading their own fields.
            base.Read(input);
            // A nullable string read allows CharacterFile to be absent for projectiles that are
            // not character based.
            CharacterFile = input.ReadStringNullable();
            Quad = input.ReadObject<TexturedQuad>();
            // The trail and explode lists are read before the scalar fields even though they are
            // declared last, because the stream order is fixed by the writer, not by declaration
            // order.
            TrailEmitterFiles = input.ReadList<ParticleEmitterSettings>(ReadParticleEmitterSettings);
            ExplodeEmitterFiles = input.ReadList<ParticleEmitterSettings>(ReadParticleEmitterSettings);
            Damage = input.ReadSingle();
            DamageDistanceFactor = input.ReadSingle();
            Radius = input.ReadSingle();
            NumVerts = input.ReadInt32();
            Mass = input.ReadSingle();
            // Whatever value the stream holds replaces each field default such as Damage 10 or
            // MaxLife 2; those defaults only apply to instances built in code.
            MaxLife = input.ReadSingle();            
            Explode = input.ReadBoolean();
            CanBounce = input.ReadBoolean();
            Bounciness = input.ReadSingle();
            BounceSound = input.ReadStringNullable();
            Friction = input.ReadSingle();
            IgnoreGravity = input.ReadBoolean();
            EnemyCollisions = input.ReadInt32();
        }

        /// <summary>
        /// A list element reader delegate for ReadList; each element is a full object read through
        /// its own registered type reader.
        /// </summary>
        private ParticleEmitterSettings ReadParticleEmitterSettings(ContentReader input)
        {
            return input.ReadObject<ParticleEmitterSettings>();
        }
    }

    public class ProjectileSettingsReader : ContentTypeReader<ProjectileSettings>
    {
        /// <summary>
        /// Reuses the given instance when the content manager supplies one, so values already set
        /// on it are overwritten by the stream.
        /// </summary>
        protected override ProjectileSettings Read(ContentReader input, ProjectileSettings existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new ProjectileSettings();
            }
            existingInstance.Read(input);
            return existingInstance;
        }
    }
}
