/*
 * Holds the tuning values for a fused, exploding projectile and rebuilds them from compiled
 * content. BombSettingsReader creates an instance when none is given, or reuses the one passed in,
 * then calls Read. Read lets ProjectileSettings consume its fields first and then reads this
 * class's fields in a fixed order that must match the order in which they were written.
 */
using Arands.Core;
using Microsoft.Xna.Framework.Content;

namespace Throng
{
    public class BombSettings : ProjectileSettings
    {
        public BombSettings()
        {
            ClassName = "Throng.Bomb";
        }

        public string CharFile;

        public float BlastRadius = 5;
        public float BlastImpulse = 10;

        public float FuseTime = 3;

        [ContentSerializer(Optional=true)]
        public string LoopingSound = "bomb_fuse_loop";
        [ContentSerializer(Optional = true)]
        public string ExplodeSound = "bomb_explosion";
        [ContentSerializer(Optional = true)]
        public string BeepSound = "bomb_beep";

        public override void Read(ContentReader input)
        {
            base.Read(input);
            CharFile = input.ReadString();
            BlastRadius = input.ReadSingle();
            BlastImpulse = input.ReadSingle();
            FuseTime = input.ReadSingle();
            // The three sound names are read as nullable strings, so they can come back null even
            // though the fields above have defaults.
            LoopingSound = input.ReadStringNullable();
            ExplodeSound = input.ReadStringNullable();
            BeepSound = input.ReadStringNullable();
        }
    }

    public class BombSettingsReader : ContentTypeReader<BombSettings>
    {
        protected override BombSettings Read(ContentReader input, BombSettings existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new BombSettings();
            }
            existingInstance.Read(input);
            return existingInstance;
        }
    }
}
