using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Arands.Core;

namespace Throng
{
    /// <summary>
    /// Settings for Throng.Pickup
    /// </summary>
    public class PickupSettings : ComponentSettings
    {
        public PickupType PickupType;

        /// <summary>
        /// Character that is scaled to measurements
        /// of this collidable and displayed.
        /// </summary>
        public string CharFile;

        /// <summary>
        /// The position of the pickup relatively to
        /// its substructure, if any.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector3 Position;

        /// <summary>
        /// This may specify f.E. the Name of a weapon
        /// which to add when this pickups type is Weapon.
        /// If this is not set, then in that particular case, 
        /// the player will get the level's player weapon.
        /// 
        /// On PickupType.Key this could specify the key's ID that
        /// is needed to add to the inventory when this pickup is collected.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string ItemFile;

        /// <summary>
        /// Amount of whatever available at all:
        /// life points, life points / sec, ammo, etc.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float Amount;

        /// <summary>
        /// Whether to spawn another collidable of this type when e.g. a weapon
        /// has been added to the player's inventory.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int MaxAtOnce = 1;

        /// <summary>
        /// The amount of time in seconds this object shows
        /// in the level until its being removed.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float LastingTime = 20;

        /// <summary>
        /// Sound that is being played when this pickup
        /// is collected.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string PickupSound;

        public string ParticleFile;

        public PickupSettings()
        {
            ClassName = "Throng.Pickup";
        }


        /// <summary>
        /// The base ComponentSettings fields come first, then the pickup fields in this fixed
        /// order.
        /// </summary>
        public override void Read(ContentReader input)
        {
            base.Read(input);
            // Stored as an unsigned 32 bit value and cast to PickupType without validation.
            PickupType = (PickupType)input.ReadUInt32();
            // CharFile, ItemFile, PickupSound and ParticleFile may each come back null; ItemFile
            // null means the Weapon case falls back to the level's player weapon.
            CharFile = input.ReadStringNullable();
            Position = input.ReadVector3();
            ItemFile = input.ReadStringNullable();
            Amount = input.ReadSingle();
            MaxAtOnce = input.ReadInt32();
            LastingTime = input.ReadSingle();
            PickupSound = input.ReadStringNullable();
            ParticleFile = input.ReadStringNullable();
        }
    }

    public class PickupSettingsReader : ContentTypeReader<PickupSettings>
    {
        protected override PickupSettings Read(ContentReader input, PickupSettings existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new PickupSettings();
            }
            existingInstance.Read(input);
            return existingInstance;
        }
    }
}
