using System;
using System.Collections.Generic;
using Arands.Core;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace Throng
{
    /// <summary>
    /// Content settings reader for an enemy instance settings. Basically that's
    /// the same as an enemy setting file, but with a name, action and other
    /// stuff added. Including its spawn position.
    /// </summary>
    public class EnemyInstanceSettings
    {
        /// <summary>
        /// The file to load which defines the ContentSettings of an enemy
        /// </summary>
        public string EnemySettingsPath;

        /// <summary>
        /// The total number of such enemies to spawn over all waves.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int TotalCount = 1;

        /// <summary>
        /// For recognizing in scripting.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public EnemyInstanceType Type;

        /// <summary>
        /// The name for this enemy instance to be identified later.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string Name;

        /// <summary>
        /// The initial position where this enemy shall spawn.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector3 InitialPosition;

        /// <summary>
        /// No base class, so this reads from the start of the object's data; EnemySettingsPath uses
        /// ReadString and must be present.
        /// </summary>
        public void Read(ContentReader input)
        {
            EnemySettingsPath = input.ReadString();
            TotalCount = input.ReadInt32();
            Type = (EnemyInstanceType)input.ReadUInt32();
            Name = input.ReadStringNullable();
            InitialPosition = input.ReadVector3();
        }
    }

    public class EnemyInstanceSettingsReader : ContentTypeReader<EnemyInstanceSettings>
    {
        protected override EnemyInstanceSettings Read(ContentReader input, EnemyInstanceSettings existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new EnemyInstanceSettings();
            }
            existingInstance.Read(input);
            return existingInstance;
        }
    }

    /// <summary>
    /// Defines how many enemy instances on the level will spawn at the
    /// start of a level or at every single wave.
    /// And what will happen in this wave (commands).
    /// </summary>
    public class EnemyWave
    {
        /// <summary>
        /// These enemies will be added at the start of this wave.
        /// If the same named Enemy is in here, its commands will be extended.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<EnemyInstanceSettings> EnemiesToAdd = new List<EnemyInstanceSettings>();

        /// <summary>
        /// These enemy types will be disabled at the start of this wave.
        /// If this entity type is bounded to an EnemyPath, and no synchronizer
        /// is bounded to the same path nor enemy path, it will be stuck there
        /// forever.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<string> EntityTypesToDisable = new List<string>();

        /// <summary>
        /// The total number of enemies spawning on the level per wave.
        /// If this number is not reached yet and EnemiesToAdd is also empty,
        /// the commands line will be executed in EnemyPaths for extendable commands,
        /// so that random commands containing commands will be created once more.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int EnemiesTotal = 0;

        /// <summary>
        /// Incrementation per each enemy.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int EnemiesIncrementPerWave;

        /// <summary>
        /// Any component commands that are to be executed at the start
        /// of the wave. See ComponentSettings CommandExtension for each components
        /// possible commands.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<ComponentCommand> Commands = new List<ComponentCommand>();

        /// <summary>
        /// The counters come before the lists in the stream even though the lists are declared
        /// first.
        /// </summary>
        public void Read(ContentReader input)
        {
            EnemiesTotal = input.ReadInt32();
            EnemiesIncrementPerWave = input.ReadInt32();
            // ReadList replaces the default empty lists, so an empty stored list yields an empty
            // list rather than keeping earlier entries.
            EnemiesToAdd = input.ReadList<EnemyInstanceSettings>(ReadEnemyInstanceSettings);
            // Each entity type is read with ReadString, so null entries are not expected in the
            // list.
            EntityTypesToDisable = input.ReadList<string>(ReadString);
            Commands = input.ReadList<ComponentCommand>(ReadComponentCommand);
        }

        private String ReadString(ContentReader input)
        {
            return input.ReadString();
        }

        private EnemyInstanceSettings ReadEnemyInstanceSettings(ContentReader input)
        {
            return input.ReadObject<EnemyInstanceSettings>();
        }
        private ComponentCommand ReadComponentCommand(ContentReader input)
        {
            return input.ReadObject<ComponentCommand>();
        }
    }

    public class EnemyWaveReader : ContentTypeReader<EnemyWave>
    {
        protected override EnemyWave Read(ContentReader input, EnemyWave existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new EnemyWave();
            }
            existingInstance.Read(input);
            return existingInstance;
        }
    }

    /// <summary>
    /// Reader, writer extension class for PlayerLevelStartData
    /// </summary>
    public class PlayerSpawnPos
    {
        public Vector2 Position;

        [ContentSerializer(Optional=true)]
        public Vector2 Direction;

        /// <summary>
        /// Read-write at runtime.
        /// </summary>
        [ContentSerializerIgnore]
        public double LastRespawnTime;

        /// <summary>
        /// Read-write at runtime.
        /// </summary>
        [ContentSerializerIgnore]
        public float ClosestPlayerDist;

        /// <summary>
        /// Only Position and Direction are stored; LastRespawnTime and ClosestPlayerDist stay at
        /// zero after loading and are set at runtime.
        /// </summary>
        public void Read(ContentReader input)
        {
            Position = input.ReadVector2();
            Direction = input.ReadVector2();
        }
    }

    public class PlayerSpawnPosReader : ContentTypeReader<PlayerSpawnPos>
    {
        protected override PlayerSpawnPos Read(ContentReader input, PlayerSpawnPos existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new PlayerSpawnPos();
            }
            existingInstance.Read(input);
            return existingInstance;
        }
    }
    
}
