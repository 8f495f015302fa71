/// For an area of the level, spawns a particular pickup
/// for players to gather.

namespace Throng
{
    using System.Collections.Generic;
    using Arands.Core;
    using FarseerGames.FarseerPhysics.Dynamics;
    using FarseerGames.FarseerPhysics.Factories;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using FarseerGames.FarseerPhysics.Collisions;

    using Vertices = System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2[]>;

    /// <summary>
    /// Settings for a pickup zone.
    /// </summary>
    public class PickupZoneSettings : ComponentSettings
    {
        /// <summary>
        /// ClassName must match this type's full name so that the settings create a PickupZone.
        /// </summary>
        public PickupZoneSettings() { ClassName = "Throng.PickupZone"; }

        /// <summary>
        /// Min bound of region
        /// </summary>
        public Vector2 Min;

        /// <summary>
        /// Max bound of region
        /// </summary>
        public Vector2 Max;

        /// <summary>
        /// How often to check for a new spawn.
        /// </summary>
        public float SpawnPeriod = 2.0f;

        /// <summary>
        /// The chance that an entity will be created, 0-1.
        /// </summary>
        public float SpawnChance = 0.2f;

        /// <summary>
        /// What types of pickups to spawn.
        /// </summary>
        public List<PickupType> PickupTypes;
    }

    /// <summary>
    /// Spawns pickups.
    /// </summary>
    public class PickupZone : ThrongLevelComponent
    {
        public PickupZoneSettings Settings;

        #region Overrides

        /// <summary>
        /// This is measured on Engine.Instance.TimeTotal, not on level time.
        /// </summary>
        private double nextSpawnTest;

        #endregion

        #region Initialization Methods

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            Settings = settings as PickupZoneSettings;
        }

        public override void Initialize()
        {
            base.Initialize();

            // The first test happens one SpawnPeriod after initialization. For example, with the
            // default period of 2 it happens 2 seconds in.
            nextSpawnTest = Engine.Instance.TimeTotal + Settings.SpawnPeriod;
        }

        #endregion

        #region Rendering/Logic Methods

        public override void Update()
        {
            base.Update();

            // Do we need to test for a spawn?
            if (Engine.Instance.TimeTotal > nextSpawnTest)
            {
                // The next test time advances by a fixed step rather than from the current time.
                // This keeps tests on a steady cadence. After a long stall, one test runs per
                // Update until the schedule catches up.
                nextSpawnTest += Settings.SpawnPeriod;

                // Does it spawn?
                if (Screen.Rand.NextDouble() < Settings.SpawnChance)
                {
                    // Create a pickup, at a random point within the region.
                    Vector3 pos = new Vector3(
                        Settings.Min.X + ((float) Screen.Rand.NextDouble() * (Settings.Max.X - Settings.Min.X)),
                        Settings.Min.Y + ((float) Screen.Rand.NextDouble() * (Settings.Max.Y - Settings.Min.Y)),
                        0);

                    // PickupTypes must be non-empty when a spawn succeeds, or the indexer throws.
                    PickupType type = Settings.PickupTypes[Screen.Rand.Next(Settings.PickupTypes.Count)];

                    Screen.SpawnPickup(type, pos);
                }
            }
        }

        #endregion
    }
}
