using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Arands.Core
{
    /// <summary>What a particle system looks like; a content file (e.g. Particles/JetpackFire).</summary>
    public class ParticleSystemSettings
    {
        public string TextureName;
        [ContentSerializer(Optional = true)]
        public DrawType DrawType = DrawType.AdditiveHalf;
        [ContentSerializer(Optional = true)]
        public int MaxParticles = 100;
        /// <summary>Particles a second the emitter starts with.</summary>
        [ContentSerializer(Optional = true)]
        public float EmitRate = 20;
        /// <summary>Seconds each particle lives.</summary>
        [ContentSerializer(Optional = true)]
        public float Duration = 1;
        /// <summary>Start velocity, random between the two.</summary>
        [ContentSerializer(Optional = true)]
        public Vector3 MinVelocity, MaxVelocity;
        [ContentSerializer(Optional = true)]
        public Vector3 Gravity;
        /// <summary>Colour, random between the two; the alpha fades to nothing over the life.</summary>
        [ContentSerializer(Optional = true)]
        public Color MinColor = Color.White, MaxColor = Color.White;
        [ContentSerializer(Optional = true)]
        public float StartSize = 1, EndSize = 1;
        /// <summary>Largest spin in radians a second, either way.</summary>
        [ContentSerializer(Optional = true)]
        public float MaxRotateSpeed;

        internal ParticleSystemSettings Clone()
        {
            return (ParticleSystemSettings)MemberwiseClone();
        }
    }

    /// <summary>Moving, fading square particles in the XY plane, drawn through a render batch.</summary>
    public class ParticleSystem
    {
        struct Particle
        {
            public Vector3 Position, Velocity;
            public float Age, Rotation, Spin;
            public Color Color;
        }

        internal static readonly Random Random = new Random();

        public ParticleSystemSettings Settings;
        internal Texture2D Texture;
        Particle[] particles = new Particle[0];
        VertexPositionColorTexture[] verts;
        int count;

        public ParticleSystem(ParticleSystemSettings settings)
        {
            Settings = settings;
        }

        /// <summary>Takes up the texture and particle count of the settings; new particles take the rest from them.</summary>
        public void ApplyParticleSettings()
        {
            Texture = Engine.Instance.Content.Load<Texture2D>(Settings.TextureName);
            if (particles.Length != Settings.MaxParticles)
            {
                particles = new Particle[Settings.MaxParticles];
                verts = new VertexPositionColorTexture[6 * Settings.MaxParticles];
                count = 0;
            }
        }

        /// <summary>A new particle, unless the system is full.</summary>
        internal void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (count == particles.Length)
                return;
            ParticleSystemSettings s = Settings;
            particles[count++] = new Particle
            {
                Position = position,
                Velocity = velocity + Vector3.Lerp(s.MinVelocity, s.MaxVelocity, (float)Random.NextDouble()),
                Color = Color.Lerp(s.MinColor, s.MaxColor, (float)Random.NextDouble()),
                Rotation = (float)Random.NextDouble() * MathHelper.TwoPi,
                Spin = ((float)Random.NextDouble() * 2 - 1) * s.MaxRotateSpeed,
            };
        }

        public void Clear()
        {
            count = 0;
        }

        internal void Update(float dt)
        {
            for (int i = 0; i < count; )
            {
                Particle p = particles[i];
                p.Age += dt;
                if (p.Age >= Settings.Duration)
                {
                    particles[i] = particles[--count];
                    continue;
                }
                p.Velocity += Settings.Gravity * dt;
                p.Position += p.Velocity * dt;
                p.Rotation += p.Spin * dt;
                particles[i++] = p;
            }
        }

        internal void Draw(RenderBatch batch)
        {
            for (int i = 0; i < count; i++)
            {
                Particle p = particles[i];
                float t = p.Age / Settings.Duration;
                float half = MathHelper.Lerp(Settings.StartSize, Settings.EndSize, t) / 2;
                Vector3 a = new Vector3((float)Math.Cos(p.Rotation), (float)Math.Sin(p.Rotation), 0) * half;
                Vector3 b = new Vector3(-a.Y, a.X, 0);
                Color c = new Color(p.Color, p.Color.A / 255f * (1 - t));
                int v = i * 6;
                verts[v] = new VertexPositionColorTexture(p.Position - a + b, c, Vector2.Zero);
                verts[v + 1] = verts[v + 3] = new VertexPositionColorTexture(p.Position + a + b, c, Vector2.UnitX);
                verts[v + 2] = verts[v + 5] = new VertexPositionColorTexture(p.Position - a - b, c, Vector2.UnitY);
                verts[v + 4] = new VertexPositionColorTexture(p.Position + a - b, c, Vector2.One);
            }
            if (count > 0)
                batch.AddGeometry(verts, Texture, Matrix.Identity, 0, count * 6);
        }
    }

    /// <summary>Emits particles into a system at EmitRate a second, spread along the emitter's path.</summary>
    public class ParticleEmitter
    {
        readonly ParticleSystem system;
        readonly Vector3 region;
        Vector3 previousPosition;
        float timeLeftOver;

        [ContentSerializer(Optional = true)]
        public float EmitRate;
        /// <summary>Added to every new particle's velocity.</summary>
        public Vector3 AdditionalVelocity;

        /// <summary>Particles start in a box of size region centred on the emitter (zero: at the emitter).</summary>
        internal ParticleEmitter(ParticleSystem system, Vector3 region)
        {
            this.system = system;
            this.region = region;
            EmitRate = system.Settings.EmitRate;
        }

        /// <summary>Puts the emitter at p without emitting along the way there.</summary>
        public void ResetPosition(Vector3 p)
        {
            previousPosition = p;
            timeLeftOver = 0;
        }

        internal void Update(float dt, Vector3 position, bool emit)
        {
            if (emit && EmitRate > 0 && dt > 0)
            {
                timeLeftOver += dt;
                float interval = 1 / EmitRate;
                while (timeLeftOver >= interval)
                {
                    timeLeftOver -= interval;
                    float along = MathHelper.Clamp(1 - timeLeftOver / dt, 0, 1);
                    Vector3 spread = new Vector3((float)ParticleSystem.Random.NextDouble() - 0.5f,
                        (float)ParticleSystem.Random.NextDouble() - 0.5f, (float)ParticleSystem.Random.NextDouble() - 0.5f);
                    system.AddParticle(Vector3.Lerp(previousPosition, position, along) + spread * region, AdditionalVelocity);
                }
            }
            else
                timeLeftOver = 0;
            previousPosition = position;
        }
    }
}
