using Arands.GameState;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Arands.Core
{
    /// <summary>Settings of a particle emitter component: the particle system file and the emission region.</summary>
    public class ParticleEmitterSettings : ComponentSettings
    {
        public string ParticleFile;
        public Vector3 Scale = Vector3.One;
        /// <summary>Particles start anywhere in a box of size Scale around the emitter.</summary>
        public bool UseScaleAsRegion;

        public ParticleEmitterSettings()
        {
            ClassName = "Arands.Core.ComponentParticleEmitter";
        }

        public ParticleEmitterSettings(string particleFile)
            : this()
        {
            ParticleFile = particleFile;
        }

        /// <summary>After the base fields: ParticleFile, Scale, UseScaleAsRegion.</summary>
        public override void Read(ContentReader input)
        {
            base.Read(input);
            ParticleFile = input.ReadString();
            Scale = input.ReadVector3();
            UseScaleAsRegion = input.ReadBoolean();
        }
    }

    /// <summary>
    /// A particle system with its emitter at Position. Activating it starts emission; the particles
    /// already out keep moving while emission is off, until the component is deactivated.
    /// </summary>
    public class ComponentParticleEmitter : Component, IDrawable3D
    {
        public ParticleSystem system;
        public ParticleEmitter emitter;
        public bool EmitEnabled;
        float burstTimeLeft;

        public Vector3 Position { get; set; }

        /// <summary>Emits for this many seconds, then stops emitting.</summary>
        public float EmitBurstTime
        {
            set
            {
                burstTimeLeft = value;
                EmitEnabled = true;
            }
        }

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            ParticleEmitterSettings s = (ParticleEmitterSettings)settings;
            system = new ParticleSystem(Engine.Instance.Content.Load<ParticleSystemSettings>(s.ParticleFile).Clone());
            emitter = new ParticleEmitter(system, s.UseScaleAsRegion ? s.Scale : Vector3.Zero);
        }

        public override void Initialize()
        {
            base.Initialize();
            system.ApplyParticleSettings();
        }

        protected override void OnActivate(GameScreen parentScreen)
        {
            base.OnActivate(parentScreen);
            parentScreen.RegisterTexture(DrawType, system.Texture);
            EmitEnabled = true;
            burstTimeLeft = 0;
            emitter.ResetPosition(Position);
        }

        /// <summary>Turns emission on or off; turned on, it starts from the current Position.</summary>
        public void EnableEmitter(bool enable)
        {
            EmitEnabled = enable;
            emitter.ResetPosition(Position);
        }

        /// <summary>Removes all particles.</summary>
        public void ResetSystem()
        {
            system.Clear();
            emitter.ResetPosition(Position);
        }

        public override void Update()
        {
            base.Update();
            float dt = Engine.Instance.TimeDelta;
            if (burstTimeLeft > 0 && (burstTimeLeft -= dt) <= 0)
                EmitEnabled = false;
            emitter.Update(dt, Position, EmitEnabled);
            system.Update(dt);
        }

        public bool Visible { get { return true; } }
        public DrawType DrawType { get { return system.Settings.DrawType; } }

        public void Draw()
        {
            system.Draw(ParentScreen.GetBatch(DrawType));
        }
    }
}
