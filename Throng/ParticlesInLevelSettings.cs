using Microsoft.Xna.Framework.Content;
using Arands.Core;

namespace Throng
{
    public class ParticlesInLevelSettings : ParticleEmitterSettings
    {
        /// <summary>
        /// For identifying which instance to create of a set of particles.
        /// </summary>
        public ParticleType ParticleType;

        /// <summary>
        /// The maximum number of this type of particle to be visible at once.
        /// Old ones will be overwritten with new ones.
        /// </summary>
        public int MaxAtOnce;

        public ParticlesInLevelSettings()
        {
            ClassName = "Throng.LevelParticles";
        }


        /// <summary>
        /// Particle emitter fields come first, then ParticleType as an unsigned 32 bit value and
        /// MaxAtOnce.
        /// </summary>
        public override void Read(ContentReader input)
        {
            base.Read(input);
            ParticleType = (ParticleType)input.ReadUInt32();
            MaxAtOnce = input.ReadInt32();
        }
    }

    public class ParticlesInLevelSettingsReader : ContentTypeReader<ParticlesInLevelSettings>
    {
        protected override ParticlesInLevelSettings Read(ContentReader input, ParticlesInLevelSettings existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new ParticlesInLevelSettings();
            }
            existingInstance.Read(input);
            return existingInstance;
        }

    }
}
