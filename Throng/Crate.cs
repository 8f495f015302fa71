/*
 * Runs a breakable crate that is placed and re-placed by CrateSpawner, which sets its
 * LastSpawnerId and NextSpawnTime and listens for its Deactivated event. Each activation pins the
 * physics body in place, restores full hit points and plays the idle animation. Damage that does
 * not kill plays a hit sound. Kill either revives every dead player at the crate's position or
 * drops one random pickup, then plays the die animation, turns off collision, scatters debris and
 * deactivates once the animation has run.
 */
namespace Throng
{
    using System;
    using Arands.Core;

    using Microsoft.Xna.Framework;

    public class Crate : ThrongEntity
    {
        /// <summary>
        /// Index into the spawner's SpawnPositions list; -1 matches no index, so a crate that has
        /// never spawned can use any position.
        /// </summary>
        public int LastSpawnerId = -1;
        public CrateSettings Settings;
        public double NextSpawnTime;
        
        private Anim animIdle,
                     animDie;

        #region Initialization

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            
            Settings = settings as CrateSettings;
            // The as-cast gives null for any other settings type, so the wrong type fails here and
            // not later on a null reference.
            if (Settings == null) { throw new Exception("Invalid content settings type"); }
        }

        protected override void InitCharacter()
        {
            character = Engine.Instance.Content.LoadFromData<Character>("Props/CrateChar");
            character.ContentPath = "Props/CrateChar";
            character.Initialize();
            RegisterTextures();
            character.Anims.TryGetValue("Idle", out animIdle);
            character.Anims.TryGetValue("Die", out animDie);
        }

        #endregion

        #region Overrides

        protected override void OnActivate(Arands.GameState.GameScreen parentScreen)
        {
            // Reset the physics values. May have 'slid' in place.
            PhysicsObject.Elements[0].Geoms[0].CollisionEnabled = true;
            // Infinite mass and inertia plus IsStatic keep hits from moving the crate; collision
            // is turned back on because Kill turns it off.
            PhysicsObject.Elements[0].Body.Mass = float.PositiveInfinity;
            PhysicsObject.Elements[0].Body.MomentOfInertia = float.PositiveInfinity;
            PhysicsObject.Elements[0].Body.IsStatic = true;           

            base.OnActivate(parentScreen);

            // Each spawn starts at full health, whatever damage the crate took before it last
            // died.
            HitPoints = HitPointsMax;
            
            // Bit of hax, but too useful to pass up. To spawn it, make it alive.
            character.CurrentAnim = animIdle;
            animIdle.Play();
        }

        public override bool DoDamage(float hitPoints, ThrongEntity damager)
        {
			bool killed = base.DoDamage(hitPoints, damager);

			// Only non-lethal hits play this sound; a lethal hit plays crate_break from Kill
			// instead.
			if (!killed)
			{
				Engine.Instance.Audio.Play("crate_hit");
			}

			return killed;
        }

        public override void Kill()
        {
            base.Kill();

            // The body position is read once and used for revived players, the dropped pickup and
            // the debris.
            Vector2 position = PhysicsObject.Elements[0].Body.Position;

            PickupType type;

            // 15% chance of a revive in DM, 60% otherwise.
            // No revive if its a 'we are fleeing the disaster zone' gametype
            int randomReviveChance = 600;
            if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
            {
                if (GameSettings.Instance.DeathMatchScenario == DeathMatchScenarioType.Rounds)
                {
                    randomReviveChance = 150;
                }
                else
                {
                    randomReviveChance = 0;
                }
            }

            if ((Screen as PlayingScreen).CurrentState != PlayingScreenState.Playing)
            {
                randomReviveChance = 0;
            }

            // With no dead players, the && skips the Rand.Next call, so a pickup is always
            // dropped.
            if (Screen.DeadPlayers.Count > 0 && Screen.Rand.Next(1000) < randomReviveChance)
            {
                // More than one player dead? Respawn everyone.
                while (Screen.DeadPlayers.Count > 0)
                {
                    BallsPlayer player = Screen.DeadPlayers[0] as BallsPlayer;
                    // Revived players come back with half their maximum hit points and no ammo in
                    // any weapon.
                    player.Respawn(position, player.settings.GetHitPointsMax() * 0.5f);
                    foreach (var weapon in player.Weapons)
                    {
                        weapon.Ammo = 0;
                    }
                }
            }
            else
            {
                // Picks uniformly: with four pickup types, Next(4) gives 0 to 3.
                int selection = Screen.Rand.Next(Settings.PossiblePickups.Count);
                type = Settings.PossiblePickups[selection];
                
                Screen.SpawnPickup(type, new Vector3(position, 0));
            }

            character.CurrentAnim = animDie;
            animDie.Play();

            PhysicsObject.Elements[0].Geoms[0].CollisionEnabled = false;
            // ClassName is the key under which CrateSpawner registers this crate type's debris
            // group in DebrisPool.
            Screen.SpawnDebris(Settings.ClassName, position, 6, MathHelper.TwoPi);
            // The delay lets the die animation finish; CrateSpawner's Deactivated handler then
            // sets the crate's next spawn time.
            Deactivate(animDie.Duration);
			Engine.Instance.Audio.Play("crate_break");
        }

        #endregion
    }
}
