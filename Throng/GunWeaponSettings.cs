using Microsoft.Xna.Framework.Content;
using Arands.Core;
using Microsoft.Xna.Framework;

namespace Throng
{
    /// <summary>
    /// Contains settings with projectile management settings, the
    /// ammo settings, etc. This is all a weapon needs to know to operate.
    /// </summary>
    public abstract class WeaponSettings : ProjectileManagerSettings
    {
        public int AmmoInitial;
        public int AmmoMax;

        public string IconFile;

        /// <summary>
        /// Defines which part of an imported icontexture is effectively the
        /// texture of the page icon and gui icon.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector4 IconUVRect;

        /// <summary>
        /// Scale for rendering icon.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float IconScale = 1;

        public string AnimName;

        public PickupType PickupType;

        /// <summary>
        /// Offset where projectiles leave the weapon
        /// relative to the animation that looks directly to the right
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 BarrelOffset = new Vector2(1.25f, 0.4f);


        [ContentSerializer(Optional = true)]
        public string FiredSound;

        /// <summary>
        /// How far the right trigger has to be pulled until
        /// firing automatically with a held key.
        /// Defined in [0,1]
        /// </summary>
        [ContentSerializer(Optional=true)]
        public float ControllerFireThreshold = 0.5f;

        /// <summary>
        /// Protected because only concrete weapon types such as GunWeaponSettings and
        /// BombWeaponSettings are created, each setting its own ClassName.
        /// </summary>
        protected WeaponSettings()
        {
        }

        /// <summary>
        /// The base ProjectileManagerSettings fields precede these in the stream; the gun and bomb
        /// weapon subclasses add no fields of their own, so both share this layout.
        /// </summary>
        public override void Read(ContentReader input)
        {
            base.Read(input);
            AmmoInitial = input.ReadInt32();
            AmmoMax = input.ReadInt32();
            IconFile = input.ReadStringNullable();
            IconUVRect = input.ReadVector4();
            IconScale = input.ReadSingle();
            AnimName = input.ReadStringNullable();
            // The enum is stored as an unsigned 32 bit value and cast back without a range check.
            PickupType = (PickupType)input.ReadUInt32();
            BarrelOffset = input.ReadVector2();
            FiredSound = input.ReadStringNullable();
            // Expected in [0,1]; it is read as it stands with no clamping.
            ControllerFireThreshold = input.ReadSingle();
        }
    }

    public class GunWeaponSettings : WeaponSettings
    {
        public GunWeaponSettings()
            : base()
        {
            ClassName = "Throng.GunWeapon";
        }
    }

    public class GunWeaponSettingsReader : ContentTypeReader<GunWeaponSettings>
    {
        protected override GunWeaponSettings Read(ContentReader input, GunWeaponSettings existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new GunWeaponSettings();
            }
            existingInstance.Read(input);
            return existingInstance;
        }
    }

    public class BombWeaponSettings : WeaponSettings
    {
          public BombWeaponSettings()
            : base()
        {
            ClassName = "Throng.BombWeapon";
        }
    }

    public class BombWeaponSettingsReader : ContentTypeReader<BombWeaponSettings>
    {
        protected override BombWeaponSettings Read(ContentReader input, BombWeaponSettings existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new BombWeaponSettings();
            }
            existingInstance.Read(input);
            return existingInstance;
        }
    }
}
