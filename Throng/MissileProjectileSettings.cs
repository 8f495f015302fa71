/*
 * Adds a thrust force to the bomb settings; the reader fills a new or reused instance through the
 * same layered Read chain.
 */
using Microsoft.Xna.Framework.Content;

namespace Throng
{
     public class MissileProjectileSettings : BombSettings
    {
        /// <summary>
        /// Thrust in the main shooting direction.
        /// </summary>
        public float ThrustForce;

        public MissileProjectileSettings()
        {
            // Runs after the BombSettings constructor, so this value replaces "Throng.Bomb".
            ClassName = "Throng.MissileProjectile";
        }

        public override void Read(ContentReader input)
        {
            // ThrustForce is stored after every projectile and bomb field, so the base read must
            // come first.
            base.Read(input);
            ThrustForce = input.ReadSingle();
        }
    }

     public class MissileProjectileSettingsReader : ContentTypeReader<MissileProjectileSettings>
     {
         protected override MissileProjectileSettings Read(ContentReader input, MissileProjectileSettings existingInstance)
         {
             if (existingInstance == null)
             {
                 existingInstance = new MissileProjectileSettings();
             }
             existingInstance.Read(input);
             return existingInstance;
         }
     }

}
