/*
 * Spawns enemies periodically at random points inside a rectangle and registers itself with the
 * level screen. Each period, with probability SpawnChance, it takes an entity from the screen's
 * pool for a named type or asks the screen to spawn an enemy, and it deactivates after EnemyLimit
 * spawns. When DisableWithPlayer is set, the registered zones coordinate every 91 updates. A zone
 * with a player inside enables itself, and other zones turn themselves off while another zone is
 * nearer to the players and more than one zone is active.
 */
using System;

using Microsoft.Xna.Framework;

using Arands.Core;
using Arands.GameState;
using Arands.Diagnostics;


namespace Throng
{
    public class EnemySpawnZone : ThrongLevelComponent, IDiagnosticsProvider
    {
        public EnemySpawnZoneSettings Settings;

        public float SpawnPeriod;

        /// <summary>
        /// The count of players inside the rectangle at the last periodic check.
        /// </summary>
        public int PlayersInZone;

        /// <summary>
        /// Zero while a player is inside. Otherwise it is the smallest single-axis distance from
        /// any player to any of the four edge lines, which the other zones read to find the nearest
        /// zone. Example: with X and Y from 0 to 100 and a player at (120,50), the gaps are 20, 50,
        /// 120 and 50, so the value is 20.
        /// </summary>
        public float MinDistToPlayer;

        /// <summary>
        /// The absolute level time at which the next spawn roll happens.
        /// </summary>
        private double nextSpawnTest;

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            Settings = settings as EnemySpawnZoneSettings;
        }

        public override void Initialize()
        {
            base.Initialize();
            Enabled = Settings.EnabledByDefault;
            // The first spawn roll comes one full period after initialization, not at once.
            nextSpawnTest = screen.TotalTimeInLevel + Settings.SpawnPeriod;
            SpawnPeriod = Settings.SpawnPeriod;

            screen.EnemySpawnZones.Add(this);
        }

        protected override void OnActivate(GameScreen parentScreen)
        {
            base.OnActivate(parentScreen);
            // The spawn count restarts on each activation, so EnemyLimit applies per activation.
            enemyCounter = 0;

            nextSpawnTest = screen.TotalTimeInLevel + Settings.SpawnPeriod;
        }

        int activeCheckCounter = 0;
        int enemyCounter;

        public override void Update()
        {
            base.Update();
            if (screen.TotalTimeInLevel > nextSpawnTest && Enabled)
            {
                // The timer advances by the period instead of resetting to now, so a late frame
                // does not shift later spawn times. A zone that was disabled for whole periods
                // counts from now instead of catching up with a burst.
                nextSpawnTest += Settings.SpawnPeriod;
                if (nextSpawnTest < screen.TotalTimeInLevel)
                    nextSpawnTest = screen.TotalTimeInLevel + Settings.SpawnPeriod;

                // A chance of 1 or more skips the random roll.
                if (Settings.SpawnChance >= 1 || screen.Rand.NextDouble() < Settings.SpawnChance)
                {
                    if (!string.IsNullOrEmpty(Settings.EntitySpawnType))
                    {
                        // Pooled enemy ships respect the wave cap. Returning here also skips the
                        // limit check, while the timer has already moved on.
                        if (Settings.EntitySpawnType == "Throng.EnemyShip" &&
                            screen.EnemiesSpawnedInWave >= screen.EnemiesSpawnedInWaveMax)
                        {
                            return;
                        }

                        CacheQueue<ThrongEntity> pool;
                        // An unknown type or an empty pool spawns nothing, and the period is still
                        // used up.
                        if (screen.EntityPool.TryGetValue(Settings.EntitySpawnType, out pool))
                        {
                            if (pool.Count > 0)
                            {
                                Vector3 p = GetRandomSpawnPos();

                                ThrongEntity ent = pool.Fetch();
                                // Dynamics are reset before the move so the recycled entity does
                                // not keep its old velocity. Both the physics body and the entity
                                // position are set.
                                ent.PhysicsObject.ResetDynamics();
                                ent.PhysicsObject.SetPosition(new Vector2(p.X, p.Y));
                                ent.Position = p;
                                ent.Activate(Screen);
                                enemyCounter++;
                            }
                        }
                    }
                    else
                    {
                        Enemy e = screen.SpawnEnemy(GetRandomSpawnPos(), Settings.RecycleAliveEnemies);
                        if (e != null)
                        {
                            enemyCounter++;
                        }
                    }

                    // A negative EnemyLimit means no limit.
                    if (Settings.EnemyLimit >= 0 && enemyCounter >= Settings.EnemyLimit)
                    {
                        Deactivate();
                        return;
                    }
                }
            }
            else
            {
                if (Settings.DisableWithPlayer)
                {
                    activeCheckCounter++;
                    // The presence check runs only on every 91st update that is not a spawn, which
                    // keeps the loops over players and zones infrequent.
                    if (activeCheckCounter % 91 == 0)
                    {
                        PlayersInZone = 0;
                        foreach (Player p in screen.Players)
                        {
                            Vector2 playerPos = p.bodyBody.Position;
                            // The comparisons are strict, so a player exactly on an edge does not
                            // count as inside.
                            if (playerPos.X < Settings.Max.X && playerPos.X > Settings.Min.X &&
                                playerPos.Y < Settings.Max.Y && playerPos.Y > Settings.Min.Y)
                            {
                                PlayersInZone++;
                            }
                            
                        }

                        if (PlayersInZone > 0)
                        {
                            Enabled = true;
                            MinDistToPlayer = 0;
                        }
                        else
                        {
                            MinDistToPlayer = float.MaxValue;
                            foreach (Player p in screen.Players)
                            {
                                Vector2 playerPos = p.bodyBody.Position;
                                MinDistToPlayer = Math.Min(MinDistToPlayer, Math.Abs(playerPos.X - Settings.Max.X));
                                MinDistToPlayer = Math.Min(MinDistToPlayer, Math.Abs(playerPos.Y - Settings.Max.Y));
                                MinDistToPlayer = Math.Min(MinDistToPlayer, Math.Abs(playerPos.X - Settings.Min.X));
                                MinDistToPlayer = Math.Min(MinDistToPlayer, Math.Abs(playerPos.Y - Settings.Min.Y));
                            }
                            
                            {
                                int activeSpawnerCount = 0;
                                // The search starts from this zone and also meets it in the list.
                                // Ties keep the zone found first, since only a strictly smaller
                                // distance replaces it.
                                EnemySpawnZone closestZone = this;
                                foreach (EnemySpawnZone zone in screen.EnemySpawnZones)
                                {
                                    if (zone.Enabled && zone.IsActivated)
                                    {
                                        activeSpawnerCount++;
                                    }

                                    if (zone.MinDistToPlayer < closestZone.MinDistToPlayer)
                                    {
                                        closestZone = zone;
                                    }
                                }
                                // A zone turns itself off only when another zone is strictly
                                // nearer to the players and more than one zone is both enabled and
                                // activated. It turns itself back on once a player enters it.
                                if (activeSpawnerCount > 1 && closestZone != this)
                                {
                                    Enabled = false;
                                }
                            }


                        }
                    }
                }
            }
        }


        /// <summary>
        /// Picks a uniformly random point inside the rectangle, at Z 0.
        /// </summary>
        private Vector3 GetRandomSpawnPos()
        {
            Vector2 min = Settings.Min;
            Vector2 max = Settings.Max;
            return new Vector3(
                min.X + (float)screen.Rand.NextDouble() * (max.X - min.X),
                min.Y + (float)screen.Rand.NextDouble() * (max.Y - min.Y),
                0); 
        }

        public void DrawDiag(Color drawColor)
        {
            if (Enabled)
            {
                // An enabled zone is always drawn in orange, whatever colour is passed in.
                drawColor = Color.Orange;
            }
            VectorRenderer.DrawLine(new Vector3(Settings.Min, 0), new Vector3(Settings.Min.X, Settings.Max.Y, 0), drawColor);
            VectorRenderer.DrawLine(new Vector3(Settings.Min.X, Settings.Max.Y, 0), new Vector3(Settings.Max, 0), drawColor);
            VectorRenderer.DrawLine(new Vector3(Settings.Max, 0), new Vector3(Settings.Max.X, Settings.Min.Y, 0), drawColor);
            VectorRenderer.DrawLine(new Vector3(Settings.Max.X, Settings.Min.Y, 0), new Vector3(Settings.Min, 0), drawColor);
        }
    }
}
