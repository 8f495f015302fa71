using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Arands.Core;

namespace Throng
{
    public class LevelSettings
    {
        /// <summary>
        /// May be null if loaded from config
        /// </summary>
        public string Name;

        [ContentSerializer(Optional=true)]
        public Vector2 Gravity = new Vector2(0, -10);

        /// <summary>
        /// Whether to cull objects that are too far outside the
        /// screen.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public bool CullingEnabled = true;

        /// <summary>
        /// A stretch factor of the screen how far objects 
        /// can stick outside the screen, measured in world units, that not 
        /// being culled.
        /// For now use the same measures as per ProjectilesManager.CreationOffset
        /// </summary>
        [ContentSerializer(Optional=true)]
        public float CullBorder = 30;

        [ContentSerializerIgnore]
        public string LevelPath;

        /// <summary>
        /// Will restrict the players not to exceed a depth value in the level.
        /// This can be useful f.E. with your own soundboard, where 
        /// you hear the sounds in advance depending on your distance
        /// to an object. See ScreenDepthMin and ScreenDepthMax.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool PlayerScreenRestrict = true;

        /// <summary>
        /// How far away from the default initial screen position
        /// can the screen move closer to the scene?
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float ScreenDepthMin = 18;

        /// <summary>
        /// How far away from the default initial screen position
        /// can the screen move farther away from the scene?
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float ScreenDepthMax = 35;

        public List<PlayerSpawnPos> PlayerSpawns = new List<PlayerSpawnPos>();

        public List<EnemyInstanceSettings> Enemies = new List<EnemyInstanceSettings>();

        [ContentSerializer(Optional=true)]
        public List<EnemyBulletSettings> EnemyBullets = new List<EnemyBulletSettings>();

        [ContentSerializer(Optional = true)]
        public List<ComponentSettings> ObjectSettings;

        [ContentSerializer(Optional = true, AllowNull=true)]
        public List<PickupSettings> Pickups;

        [ContentSerializer(Optional = true)]
        public string PickupListFile = "Pickups/PickupsInLevels";

        [ContentSerializer(Optional = true)]
        public List<ParticlesInLevelSettings> Particles = new List<ParticlesInLevelSettings>();

        [ContentSerializer(Optional = true)]
        public Dictionary<int, EnemyWave> EnemyWaves = new Dictionary<int, EnemyWave>();
        [ContentSerializer(Optional = true)]
        public int TargetRound = 3;

        /// <summary>
        /// Song id in the Enemy playlist to play when the last wave ends.
        /// If -1, nothing will be played. Only takes effect if TargetRound > 0.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int LastRoundSongId = -1;

         [ContentSerializer(Optional = true)]
         public EnemyPathSettings PathSettings;

         /// <summary>
         /// The song to start playing when a level begins. If negative,
         /// nothing will be played.
         /// </summary>
        [ContentSerializer(Optional = true)]
        public int SongId;

        [ContentSerializer(Optional = true)]
        public VisibilityZoneSettings Visibility = new VisibilityZoneSettings();

        /// <summary>
        /// Name and SongId are read first although declared elsewhere; the order here is the stream
        /// layout and must match the writer.
        /// </summary>
        public void Read(ContentReader input)
        {
            Name = input.ReadString();
            SongId = input.ReadInt32();
            Gravity = input.ReadVector2();
            CullingEnabled = input.ReadBoolean();
            CullBorder = input.ReadSingle();
            PlayerScreenRestrict = input.ReadBoolean();
            ScreenDepthMin = input.ReadSingle();
            ScreenDepthMax = input.ReadSingle();
            PlayerSpawns = input.ReadList<PlayerSpawnPos>(ReadPlayerSpawnPos);
            Enemies = input.ReadList<EnemyInstanceSettings>(ReadEnemyInstanceSettings);
            EnemyBullets = input.ReadList<EnemyBulletSettings>(ReadEnemyBulletSettings);
            ObjectSettings = input.ReadList<ComponentSettings>(ReadComponentSettings);
            // Pickups allows null in the serializer, and ReadList here always produces a list,
            // replacing any earlier value.
            Pickups = input.ReadList<PickupSettings>(ReadPickupSettings);
            // PickupListFile is read with ReadString, so the stream must hold a value even though
            // the field is optional in the serializer.
            PickupListFile = input.ReadString();
            Particles = input.ReadList<ParticlesInLevelSettings>(ReadParticlesInLevelSettings);
            // The wave dictionary is stored as a count followed by key and value pairs; with a
            // count of zero or less the default empty dictionary is kept.
            int count = input.ReadInt32();
            if (count > 0)
            {
                // Pre-sizing with count avoids rehashing while the waves are added; for example a
                // count of 5 reserves room for five waves.
                EnemyWaves = new Dictionary<int, EnemyWave>(count);
                for (int i = 0; i < count; i++)
                {
                    // Dictionary.Add throws if the stream holds the same wave number twice, so
                    // wave keys must be unique.
                    EnemyWaves.Add(input.ReadInt32(), input.ReadObject<EnemyWave>());
                }
            }
            TargetRound = input.ReadInt32();
            LastRoundSongId = input.ReadInt32();
            PathSettings = input.ReadObject<EnemyPathSettings>();
            Visibility = input.ReadObject<VisibilityZoneSettings>();
        }

        private PlayerSpawnPos ReadPlayerSpawnPos(ContentReader input)
        {
            return input.ReadObject<PlayerSpawnPos>();
        }

        private EnemyInstanceSettings ReadEnemyInstanceSettings(ContentReader input)
        {
            return input.ReadObject<EnemyInstanceSettings>();
        }

        private EnemyBulletSettings ReadEnemyBulletSettings(ContentReader input)
        {
            return input.ReadObject<EnemyBulletSettings>();
        }

        private ComponentSettings ReadComponentSettings(ContentReader input)
        {
            return input.ReadObject<ComponentSettings>();
        }

        private PickupSettings ReadPickupSettings(ContentReader input)
        {
            return input.ReadObject<PickupSettings>();
        }

        private ParticlesInLevelSettings ReadParticlesInLevelSettings(ContentReader input)
        {
            return input.ReadObject<ParticlesInLevelSettings>();
        }
    }

    public class LevelSettingsReader : ContentTypeReader<LevelSettings>
    {
        protected override LevelSettings Read(ContentReader input, LevelSettings existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new LevelSettings();
            }
            existingInstance.Read(input);
            return existingInstance;
        }
    }
}
