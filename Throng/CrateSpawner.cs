namespace Throng
{
    using Arands.Core;
    using System;
    using System.Collections.Generic;
    #if PSM
    #endif
    using Microsoft.Xna.Framework;

    /// <summary> Spawns crates within a level. The number of crates spawned
    /// at any given time is constrained, as is the position they can appear
    /// in. </summary>
    public class CrateSpawner : ThrongLevelComponent
    {
        private List<Crate> crates = new List<Crate>();

        public CrateSpawnerSettings Settings;
        public double LastSpawnTime;

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            
            Settings = settings as CrateSpawnerSettings;
            if (Settings == null) { throw new Exception("Invalid content settings type"); }
        }

        public override void Initialize()
        {
            base.Initialize();

            CrateSettings crateSettings = Engine.Instance.Content.LoadFromData<CrateSettings>(Settings.CrateSettingsFile, true);

            double spawnOffset = 0;

            for (int i = 0; i < Settings.CrateCount; i++)
            {
                // Create a crate
                Crate crate = (Crate)crateSettings.CreateComponent(ParentScreen);
                screen.AddToDefaultComponents(crate);
                crate.Screen = this.Screen;
                crate.Initialize();
                crate.Deactivated += OnCrateDeactivated;
                crate.NextSpawnTime = screen.TotalTimeInLevel + Settings.SpawnInterval + spawnOffset;
                crates.Add(crate);
                LastSpawnTime = crate.NextSpawnTime;

                spawnOffset += Settings.PerCrateSpawnOffset;
            }

            // Spawn a debris group for the crates.
            List<Debris> debrisGroup = new List<Debris>();

            foreach (DebrisSettings debrisSettings in crateSettings.CrateDebris)
            {
                Debris debris = (Debris)debrisSettings.CreateComponent(ParentScreen);
                debris.Screen = Screen;
                debris.Initialize();
                debrisGroup.Add(debris);                    
            }

            if (!Screen.DebrisPool.ContainsKey(crateSettings.ClassName))
            {
                Screen.DebrisPool[crateSettings.ClassName] = new List<List<Debris>>();
            }
            Screen.DebrisPool[crateSettings.ClassName].Add(debrisGroup);
        }

        /// <summary>
        /// Deactivates and reinitializes all the crates for a level reset.
        /// </summary>
        public void Reset()
        {
            double spawnOffset = 0;

            foreach (Crate crate in crates)
            {
                if (crate.IsActivated)
                {
                    crate.Deactivate();
                }

                crate.NextSpawnTime = Screen.TotalTimeInLevel + Settings.SpawnInterval + spawnOffset;
                LastSpawnTime = crate.NextSpawnTime;

                spawnOffset += Settings.PerCrateSpawnOffset;
            }
        }

        /// <summary>
        /// Called when a crate object is deactivated.
        /// </summary>
        public void OnCrateDeactivated(Component c)
        {
            Crate crate = c as Crate;
            crate.NextSpawnTime = Math.Max(LastSpawnTime + Settings.PerCrateSpawnOffset, Screen.TotalTimeInLevel + Settings.SpawnInterval);
            LastSpawnTime = crate.NextSpawnTime;
        }

        public override void Update()
        {
            foreach (Crate crate in crates)
            {
                if (crate.IsActivated || Screen.TotalTimeInLevel <= crate.NextSpawnTime)
                {
                    continue;
                }

                // Find a valid spawn position. Start at a random position, then
                // loop through all others.
                int firstPositionOffset = Screen.Rand.Next(Settings.SpawnPositions.Count);
                int validSpawnId = -1;

                for (int p = 0; p < Settings.SpawnPositions.Count; p++)
                {
                    int currentSpawnId = (firstPositionOffset + p) % Settings.SpawnPositions.Count;

                    // Ignore the position the crate spawned at last.
                    if (currentSpawnId == crate.LastSpawnerId)
                    {
                        continue;
                    }

                    bool validSpawn = true;

                    // Check all the other crates. If any are active and on this spawn id, ignore this one.
                    for (int i = 0; i < crates.Count; i++)
                    {
                        Crate otherCrate = crates[i];
                        if (otherCrate != crate && otherCrate.IsActivated && otherCrate.LastSpawnerId == currentSpawnId)
                        {
                            validSpawn = false;
                            break;
                        }
                    }

                    if (!validSpawn)
                    {
                        // Skip to next position, don't need to bother with the other checks.
                        continue;
                    }

                    Vector2 position = Settings.SpawnPositions[currentSpawnId];

                    // Check we're not too close to an existing pickup.
                    foreach (Component component in Screen.Components)
                    {
                        Pickup pickup = component as Pickup;

                        if (pickup == null)
                        {
                            continue;
                        }

                        if (Vector2.Distance(position, pickup.Position.AsVec2()) < 2.0f)
                        {
                            validSpawn = false;
                            break;
                        }
                    }

                    if (!validSpawn)
                    {
                        // Skip to next position, don't need to bother with the other checks.
                        continue;
                    }

                    // Check we're not too close to a player
                    foreach (Player player in Screen.Players)
                    {
                        if (Vector2.Distance(position, player.Position.AsVec2()) < 4.0f)
                        {
                            validSpawn = false;
                            break;
                        }
                    }

                    if (!validSpawn)
                    {
                        // Skip to next position, don't need to bother with the other checks.
                        continue;
                    }

                    // We've found a valid spawn
                    validSpawnId = currentSpawnId;
                    break;
                }

                // Can't find a valid spawn? Don't spawn.
                if (validSpawnId >= 0)
                {
                    SpawnCrate(crate, validSpawnId);
                }
            }
        }

        /// <summary>
        /// Spawns a crate, given an id from the spawn position list.
        /// </summary>
        public void SpawnCrate(Crate crate, int validSpawnId)
        {
            Vector2 bodyPos = Settings.SpawnPositions[validSpawnId];
            crate.LastSpawnerId = validSpawnId;
            crate.PhysicsObject.Elements[0].Body.ResetDynamics();
            crate.PhysicsObject.Elements[0].Body.Position = bodyPos;
            crate.Position = new Vector3(bodyPos, 0);

            crate.Activate(Screen);
        }
    }
}
