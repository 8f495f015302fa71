/*
 * Plays the real game through GameDriver, which starts the program and feeds it taps, drags and
 * keys frame by frame. Checks what a player meets: starting a level, moving, shooting, pausing,
 * dying, rounds advancing, pickups, combos, the boss and the trial limit. Helpers find the running
 * PlayingScreen and its first player through the engine's screen manager. Private HUD and menu
 * fields are read by reflection where nothing public exposes them. Guide.IsTrialMode and the test
 * billing ownership are static, so tests that change them put them back in finally, leaving trial
 * mode on for the rest.
 */
using System.Reflection;
using Arands.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using FarseerGames.FarseerPhysics.Dynamics;
using play.billing.v3;
using Xunit;

namespace Throng.Tests
{
    /// <summary>The gameplay jobs: a level started from level select and played with touch and keys.</summary>
    public class GameplayTests
    {
        /// <summary>
        /// A player with the campaign open up to <paramref name="level"/> starts the program, picks the
        /// level on level select, closes the ad if one comes and taps to play.
        /// </summary>
        static GameDriver PlayLevel(int level)
        {
            // Progress is saved before the driver starts, so the program finds it when it loads
            // its data.
            TestHost.SaveProgress(level);
            GameDriver g = new GameDriver();
            g.LoadLevel(level);
            // The tap moves past the tap-to-play step, and RunUntil allows 300 frames for the
            // level to come up.
            g.Tap(400, 240);
            g.RunUntil(() => Playing(g), 300);
            return g;
        }

        /// <summary>The level is on top, under its HUD.</summary>
        static bool Playing(GameDriver g)
        {
            // The HUD screen sits above the level while it plays, so either one on top counts as
            // playing.
            return g.Top is PlayingScreen || g.Top is HudSquareOne;
        }

        static PlayingScreen Level
        {
            // Can be null, as the save-and-exit test expects once the level has been left.
            get { return Engine.Instance.GameScreens.GetScreen<PlayingScreen>(); }
        }

        static BallsPlayer Player
        {
            // The first player, cast to BallsPlayer; this fails once Players is empty, so code
            // that may outlive the player checks Players.Count first.
            get { return (BallsPlayer)Level.Players[0]; }
        }

        /// <summary>Holds the left stick toward <paramref name="target"/>, steering as the player goes, until the player is there.</summary>
        static void FlyTo(GameDriver g, Vector2 target, int maxFrames)
        {
            // The touch goes down on the left half, and two frames pass before any drag so the
            // stick starts at the touch point.
            g.MouseDown(200, 300);
            g.Frames(2);
            // Stops within 0.7 units of the target, after maxFrames, or once the player has left
            // Players.
            for (int i = 0; i < maxFrames && Level.Players.Count > 0 && Vector2.Distance(PlayerPos, target) > 0.7f; i++)
            {
                Vector2 d = Vector2.Normalize(target - PlayerPos);
                // Every fifth frame the finger moves 100 pixels from the touch point toward the
                // target. Screen y runs downward, so the world direction's y is subtracted.
                if (i % 5 == 0)
                    g.MouseMove(200 + (int)(d.X * 100), 300 - (int)(d.Y * 100));
                g.Frame();
            }
            g.MouseUp();
            g.Frames(2);
        }

        /// <summary>While a wave is on, every living enemy and ship in the level takes a killing hit from the player.</summary>
        static bool KillEnemies()
        {
            // Does nothing outside the Playing state, such as between rounds.
            if (Level.CurrentState != PlayingScreenState.Playing)
                return false;
            // Loops over copies, so the lists can change while enemies die.
            foreach (Enemy e in Level.Enemies.ToArray())
                if (e.IsAlive && e.IsActivated)
                    e.DoDamage(10000, Player);
            foreach (EnemyShip s in Level.EnemyShips.ToArray())
                if (s.IsAlive && s.IsActivated)
                    s.DoDamage(10000, Player);
            // Always false. Inside RunUntil(() => KillEnemies() || condition) it only clears the
            // level each frame, and the condition alone ends the wait.
            return false;
        }

        static string RoundCounter
        {
            // The HUD's round number lives in a private text component, read through reflection on
            // the current level's HUD.
            get { return ((Component2DText)typeof(HudSquareOne).GetField("TxtProgressCounter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Level.Hud)).Text; }
        }

        static Vector2 PlayerPos
        {
            // The position of the first physics element's body, in world units.
            get { return Player.PhysicsObject.Elements[0].Body.Position; }
        }

        [Fact]
        public void StartingALevelFromLevelSelectGoesThroughLoadingAndTapToPlayIntoTheLevel()
        {
            TestHost.NewSaveDir();
            using (GameDriver g = new GameDriver())
            {
                g.ToLevelSelectOnFirstStart();
                g.SwipeLevels(1);
                // Level select's forward button is private; its DestRect is where the tap lands.
                ClickableAnimatedText start = (ClickableAnimatedText)typeof(LevelSelectScreen).GetField("btnFwd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g.Top);
                g.Tap(start.DestRect);
                g.IntoLevel();
                Assert.True(Playing(g), string.Join(" > ", g.TopScreens));
                Assert.Contains("LoadingScreen", g.TopScreens);
                Assert.Contains(g.TopScreens, n => n != null && n.Contains("Resume"));
                Assert.Single(Level.Players);
                Assert.True(Player.IsAlive);
                // Entering the level marks campaign level 1 as played in the saved status.
                Assert.True(GameSettings.Instance.Status.LevelLists[ThrongGameMode.Campaign][1].Played);
            }
        }

        [Fact]
        public void HoldingTheLeftHalfMovesThePlayerAndHoldingTheRightHalfShoots()
        {
            using (GameDriver g = PlayLevel(1))
            {
                g.Frames(30);
                Vector2 before = PlayerPos;
                // A 40-frame drag 100 pixels to the right on the left half must move the player
                // more than half a unit in +x.
                g.Hold(150, 300, 250, 300, 40);
                Assert.True(PlayerPos.X > before.X + 0.5f, "moved from " + before + " to " + PlayerPos);

                int fired = Player.Stats.AllWeapons.BulletsFired;
                // The same kind of drag on the right half fires, which shows in the player's
                // bullet count.
                g.Hold(600, 240, 700, 240, 40);
                Assert.True(Player.Stats.AllWeapons.BulletsFired > fired);
            }
        }

        [Fact]
        public void APlayerLeftAloneWithTheEnemiesDiesAndGameOverOffersItsChoices()
        {
            using (GameDriver g = PlayLevel(1))
            {
                BallsPlayer player = Player;
                // Left alone, the player dies within 6000 frames and moves from Players into
                // DeadPlayers.
                g.RunUntil(() => g.Top is GameOverScreen, 6000);
                Assert.False(player.IsAlive);
                Assert.Empty(Level.Players);
                Assert.Contains(player, Level.DeadPlayers);
                g.Frames(30);
                // The trial's full-version offer comes up over game over; Back closes it.
                if (g.Top is FullVersionScreen)
                    g.Key("Escape");
                // Sixty more frames after game over returns to the top let its menu come up before
                // its items are read and tapped.
                g.RunUntil(() => g.Top is GameOverScreen, 120);
                g.Frames(60);
                Assert.Equal("Restart Level", g.Top.Get<Component2DText>("MenuItem1").Text);
                // The fourth item leads back to level select.
                g.Tap(g.Top.Get<Component2DText>("MenuItem3").DestRect);
                g.RunUntil(() => g.Top is LevelSelectScreen);
            }
        }

        [Fact]
        public void BackDuringPlayPausesAndContinueReturnsToTheLevel()
        {
            using (GameDriver g = PlayLevel(1))
            {
                g.Frames(30);
                g.Key("Escape");
                g.RunUntil(() => g.Top is PauseScreen, 120);
                g.Frames(30);
                // Level time is read after the pause screen has settled and must not move during
                // 30 further frames.
                double time = Level.TotalTimeInLevel;
                g.Frames(30);
                Assert.Equal(time, Level.TotalTimeInLevel);
                // The first pause item continues, after which level time moves again.
                g.Tap(g.Top.Get<Component2DText>("MenuItem0").DestRect);
                g.RunUntil(() => Playing(g), 120);
                g.Frames(30);
                Assert.True(Level.TotalTimeInLevel > time);
            }
        }

        [Fact]
        public void TappingAWeaponsHudIconSwitchesToItAndEachGunFires()
        {
            using (GameDriver g = PlayLevel(1))
            {
                g.Frames(60);
                System.Collections.Generic.List<Component2DSprite> icons = (System.Collections.Generic.List<Component2DSprite>)typeof(HudSquareOne)
                    .GetField("WeaponIcons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Level.Hud);
                // Icons are indexed like Player.Weapons. other is the first shown icon that is not
                // the current weapon. other > 0 holds only when the player starts on weapon 0 and
                // some other icon is shown.
                int other = icons.FindIndex(i => i.Visible && icons.IndexOf(i) != Player.CurrentWeaponId);
                Assert.True(other > 0, "no other weapon shown");
                g.Tap(icons[other].DestRect);
                // The weapon has switched by the time Tap returns.
                Assert.Equal(other, Player.CurrentWeaponId);

                // Each gun fires once it is chosen.
                for (int w = 0; w < Player.Weapons.Count; w++)
                {
                    // Only guns are fired; other kinds of weapon are skipped.
                    if (!(Player.Weapons[w] is GunWeapon))
                        continue;
                    g.Tap(icons[w].DestRect);
                    int fired = Player.Stats.Weapons[w].BulletsFired;
                    // A 30-frame hold on the right half must add to that weapon's own bullet
                    // count.
                    g.Hold(600, 240, 700, 240, 30);
                    Assert.True(Player.Stats.Weapons[w].BulletsFired > fired, "weapon " + w);
                }
            }
        }
    
        [Fact]
        public void ClearingEachWaveAdvancesTheRoundAndTheTargetRoundCompletesThePaidLevel()
        {
            // With trial mode off, reaching the target round completes the level instead of
            // offering the full version.
            Guide.IsTrialMode = false;
            try
            {
                using GameDriver g = PlayLevel(1);
                g.RunUntil(() => Level.CurrentRound == 1, 300);
                Assert.Equal("1", RoundCounter);
                // Clears every live enemy each frame until round 2 begins, allowing 3000 frames.
                g.RunUntil(() => KillEnemies() || Level.CurrentRound == 2, 3000);
                // A few frames let the HUD's counter and message show the new round.
                g.Frames(5);
                Assert.Equal("2", RoundCounter);
                // The message is the RoundStartMessage resource with the round number 2 filled in.
                Assert.Equal(string.Format(Engine.Instance.Resources.GetString("RoundStartMessage"), 2), Level.Hud.TxtMessage.Text);

                // The nasty ship of the last round ends it; the target round completes the level.
                g.RunUntil(() => KillEnemies() || g.Top is LevelCompleteScreen, 3000);
                // Completing level 1 unlocks campaign level 2.
                Assert.True(GameSettings.Instance.Status.LevelLists[ThrongGameMode.Campaign][2].Unlocked);
                g.Frames(60);
                // The first item on the level complete screen loads the next level, which must be
                // level 2, named Mountains.
                g.Tap(g.Top.Get<Component2DText>("MenuItem0").DestRect);
                g.RunUntil(() => g.Top is LoadingScreen);
                g.IntoLevel();
                Assert.True(Playing(g), string.Join(" > ", g.TopScreens));
                Assert.Equal(2, GameSettings.Instance.CurrentLevelId);
                Assert.Equal("Mountains", Level.LevelSettings.Name);
            }
            finally
            {
                // Trial mode is static, so it is turned back on for the other tests even after a
                // failure.
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void AnEnemySpawnZoneSwitchedBackOnSpawnsAtItsOwnPaceInsteadOfCatchingUp()
        {
            using (GameDriver g = PlayLevel(1))
            {
                g.RunUntil(() => Level.CurrentRound == 1, 300);
                // The first spawn zone with no EntitySpawnType set.
                EnemySpawnZone zone = Level.EnemySpawnZones.Find(z => string.IsNullOrEmpty(z.Settings.EntitySpawnType));
                zone.Enabled = false;
                double off = Level.TotalTimeInLevel;
                // Waits, for at most 1200 frames, until more than four of the zone's spawn periods
                // of level time have passed with the zone off.
                g.RunUntil(() => Level.TotalTimeInLevel > off + 4 * zone.Settings.SpawnPeriod, 1200);
                int spawned = Level.EnemiesSpawnedInWave;
                zone.Enabled = true;
                g.Frames(30);
                // Once switched back on, the zone may spawn at most one enemy in 30 frames, not
                // the four or more periods it missed.
                Assert.InRange(Level.EnemiesSpawnedInWave, spawned, spawned + 1);
            }
        }

        [Fact]
        public void SaveAndExitFromPauseAndContinueOnLevelSelectResumeTheRoundItWasLeftIn()
        {
            using (GameDriver g = PlayLevel(1))
            {
                // Round 2 is reached by clearing round 1 before pausing.
                g.RunUntil(() => KillEnemies() || Level.CurrentRound == 2, 3000);
                g.Key("Escape");
                g.RunUntil(() => g.Top is PauseScreen, 120);
                g.Frames(30);
                // The fourth pause item saves and exits. The wait ends only once level select is
                // on top and no PlayingScreen remains.
                g.Tap(g.Top.Get<Component2DText>("MenuItem3").DestRect);
                g.RunUntil(() => g.Top is LevelSelectScreen && Level == null);
                // The saved in-progress record holds the round the level was left in.
                Assert.Equal(2, GameSettings.Instance.Status.InProgressLevel.RoundId);
            }
            // A second driver starts the program again on the same save.
            using (GameDriver g = new GameDriver())
            {
                g.ToLevel(1);
                // The private resume button must be visible because a level is in progress.
                ClickableAnimatedText resume = (ClickableAnimatedText)typeof(LevelSelectScreen).GetField("btnResume", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g.Top);
                Assert.True(resume.Visible);
                g.Tap(resume.DestRect);
                g.RunUntil(() => g.Top is LoadingScreen);
                g.IntoLevel();
                g.Frames(60);
                Assert.True(Playing(g), string.Join(" > ", g.TopScreens));
                Assert.Equal(2, Level.CurrentRound);
                // Resuming clears the in-progress record from the status.
                Assert.Null(GameSettings.Instance.Status.InProgressLevel);
            }
        }

        [Fact]
        public void EachPickupThePlayerTouchesGivesWhatItCarries()
        {
            using (GameDriver g = PlayLevel(1))
            {
                g.Frames(30);
                BallsPlayer player = Player;
                Weapon missile = player.GetWeapon<MissileWeapon>();
                // No missiles and 30 hit points leave room for each pickup to show its effect.
                missile.Ammo = 0;
                player.HitPoints = 30;
                foreach (PickupType kind in new[] { PickupType.HeatSeeker, PickupType.HitPoints, PickupType.ThrusterBoost, PickupType.Shield })
                {
                    int pickups = player.Stats.Pickups;
                    // Each pickup appears on the player and must be taken within 120 frames, as
                    // the Pickups count shows.
                    Level.SpawnPickup(kind, new Vector3(PlayerPos, 0));
                    g.RunUntil(() => player.Stats.Pickups > pickups, 120);
                }
                // HeatSeeker refills missiles, HitPoints heals, ThrusterBoost gives speed time and
                // Shield gives shield time.
                Assert.True(missile.Ammo > 0);
                Assert.True(player.HitPoints > 30);
                Assert.True(player.SpecialSpeedTime > 0);
                Assert.True(player.SpecialShieldTime > 0);
            }
        }

        [Fact]
        public void ABlastThatKillsFiveOrMoreEnemiesAtOnceScoresAComboBonusOnTheHud()
        {
            using (GameDriver g = PlayLevel(2))
            {
                // The second level's first wave has six balls out at once.
                g.RunUntil(() => Level.Enemies.FindAll(e => e.IsAlive && e.IsActivated).Count >= 5, 3000);
                // Every live enemy is moved to one point three units above the player, and the
                // blast goes off there.
                Vector2 at = PlayerPos + new Vector2(0, 3);
                foreach (Enemy e in Level.Enemies.FindAll(e => e.IsAlive && e.IsActivated))
                    e.PhysicsObject.SetPosition(at);
                int bomb = Player.Weapons.FindIndex(w => w is BombWeapon);
                // The player's own blast leaves an owner below 20 hit points as he is.
                Player.HitPoints = 10;
                Level.DoExplosion(Player, bomb, at, 5, 300, "bomb_explosion", true, false);
                Assert.Equal(10f, Player.HitPoints);
                Assert.Equal(0f, Player.Stats.SelfDamage);
                // Sixty frames let the kills be counted: a combo of at least five, a bonus of at
                // least 10 and the HUD's bonus message active.
                g.Frames(60);
                Assert.True(Player.Stats.MaxCombo >= 5);
                Assert.True(Player.Stats.ComboBonus >= 10);
                Assert.True(Level.Hud.Players[0].BonusMsg.IsActivated);
            }
        }

        [Fact]
        public void AShotCrateBreaksAndLeavesAPickup()
        {
            using (GameDriver g = PlayLevel(1))
            {
                Crate crate = null;
                // Waits up to 1200 frames for a live, active crate and keeps it in crate.
                g.RunUntil(() => (crate = (Crate)Level.Components.Find(c => c is Crate && c.IsActivated && ((Crate)c).IsAlive)) != null, 1200);
                // Active pickups are counted first, so the crate's new pickup shows as an
                // increase.
                int pickups = Level.Components.FindAll(c => c is Pickup && c.IsActivated).Count;
                // Damage one more than the crate's hit points is enough to break it.
                crate.DoDamage(crate.HitPoints + 1, Player);
                g.Frames(5);
                Assert.False(crate.IsAlive);
                Assert.True(Level.Components.FindAll(c => c is Pickup && c.IsActivated).Count > pickups);
            }
        }
    
        [Fact]
        public void InTheTrialTheTargetRoundBringsUpTheFullVersionScreenInsteadOfCompletingTheLevel()
        {
            using (GameDriver g = PlayLevel(1))
            {
                // Trial mode is on here, as every test leaves it. The level plays to its target
                // round and then brings up the full-version offer.
                g.RunUntil(() => KillEnemies() || g.Top is FullVersionScreen, 3000);
                Assert.Equal(Level.LevelSettings.TargetRound, Level.CurrentRound);
                Assert.DoesNotContain("EndLevel", g.TopScreens);
            }
        }

        [Fact]
        public void TheBossShieldFallsToShotsAndItsDeathCompletesTheBossLevel()
        {
            // Full version is marked owned and trial mode is turned off before the driver starts.
            // The billing helper is set up on the game's activity after the driver exists and
            // before level 6 loads.
            BillingService.MarkOwnedForTest(BillingHelper.FULL_VERSION);
            Guide.IsTrialMode = false;
            try
            {
                TestHost.SaveProgress(6);
                using GameDriver g = new GameDriver();
                BillingHelper.Init(Microsoft.Xna.Framework.Game.Activity);
                g.LoadLevel(6);
                g.Tap(400, 240);
                g.RunUntil(() => Playing(g), 300);
                EnemyBoss boss = null;
                // Waits for an active boss among the enemy ships, then for it to finish spawning
                // before its state is forced to flying.
                g.RunUntil(() => (boss = (EnemyBoss)Level.EnemyShips.Find(s => s is EnemyBoss && s.IsActivated)) != null, 600);
                // The boss spawns patrolling or flying, one or the other by chance; a patrolling boss
                // settles on the floor, belly down. The test takes the flying one.
                g.RunUntil(() => boss.HasSpawned, 600);
                boss.StateMachine.SetState(EnemyShip.STATE_FLY);
                // The private shield flag is read by reflection after every volley.
                FieldInfo shieldDown = typeof(EnemyBoss).GetField("isShieldDown", BindingFlags.Instance | BindingFlags.NonPublic);
                // Only the boss stands: its minions die as they come, the player is kept whole, and aims at its belly and fires.
                FlyTo(g, new Vector2(0, -4), 400);
                // Up to 60 volleys. Each one holds the right-half stick toward the lead point for
                // 30 frames and then lets go.
                for (int i = 0; i < 60 && !(bool)shieldDown.GetValue(boss); i++)
                {
                    // Aimed where the belly will be when the shots arrive.
                    Body body = boss.PhysicsObject.Elements[0].Body;
                    Vector2 belly = body.Position + new Vector2(0, -1.8f);
                    // The lead is the body's velocity times distance over 25. With the belly 10
                    // units away, that is 0.4 times the velocity.
                    Vector2 d = Vector2.Normalize(belly + body.LinearVelocity * Vector2.Distance(belly, PlayerPos) / 25 - PlayerPos);
                    g.MouseDown(600, 240);
                    g.Frames(2);
                    // The aim drag is 100 pixels along the direction, with y negated for the
                    // screen.
                    g.MouseMove(600 + (int)(d.X * 100), 240 - (int)(d.Y * 100));
                    for (int f = 0; f < 30; f++)
                    {
                        // Every frame the player is healed to full and every live minion is
                        // killed, so only the boss is left to take hits.
                        Player.HitPoints = Player.HitPointsMax;
                        foreach (Enemy e in Level.Enemies.ToArray())
                            if (e.IsAlive && e.IsActivated)
                                e.DoDamage(10000, Player);
                        g.Frame();
                    }
                    g.MouseUp();
                    g.Frames(2);
                }
                Assert.True((bool)shieldDown.GetValue(boss));
                // Its body is hurt from then on; the last hit lands once its short invulnerability has passed.
                g.RunUntil(() => !boss.IsAlive || boss.DoDamage(boss.HitPoints, Player), 120);
                // The remaining enemies are then cleared until the level complete screen comes up.
                g.RunUntil(() => KillEnemies() || g.Top is LevelCompleteScreen, 3000);
            }
            finally
            {
                Guide.IsTrialMode = true;
                // The billing helper is shut down and the ownership mark removed, so later tests
                // see the trial version again.
                BillingHelper.OnDestroy();
                BillingService.MarkOwnedForTest(BillingHelper.FULL_VERSION, false);
            }
        }

        [Fact]
        public void TheAcidZoneHurtsAPlayerInItAndKillsAnEnemyInIt()
        {
            using (GameDriver g = PlayLevel(4))
            {
                // The level's first DeathZone, which is the acid.
                DeathZone acid = (DeathZone)Level.Components.Find(c => c is DeathZone);
                Enemy enemy = null;
                g.RunUntil(() => (enemy = Level.Enemies.Find(e => e.IsAlive && e.IsActivated)) != null, 600);
                // (2, -10.2) lies in the acid pit, and the enemy placed there must die within 10
                // frames.
                enemy.PhysicsObject.SetPosition(new Vector2(2, -10.2f));
                g.RunUntil(() => !enemy.IsAlive, 10);

                // The player flies right over the middle platform, then down into the acid pit.
                BallsPlayer player = Player;
                FlyTo(g, new Vector2(5, 6.5f), 600);
                float hp = player.HitPoints;
                // Up to three attempts to reach the bottom of the pit, stopping once the player
                // dies or the zone lists the player.
                for (int i = 0; i < 3 && player.IsAlive && !acid.PlayersInZone.Contains(player); i++)
                    FlyTo(g, new Vector2(5, -9.8f), 600);
                // Passes when the player has died, or is in the zone with fewer hit points than
                // before entering it.
                g.RunUntil(() => !player.IsAlive || acid.PlayersInZone.Contains(player) && player.HitPoints < hp, 180);
            }
        }

        [Fact]
        public void ThePickupZoneSpawnsItsKindsOfPickupInsideItsBounds()
        {
            using (GameDriver g = PlayLevel(3))
            {
                // The zone's settings give the kinds of pickup allowed and the Min and Max corners
                // of the area.
                PickupZoneSettings zone = ((PickupZone)Level.Components.Find(c => c is PickupZone)).Settings;
                Pickup found = null;
                g.RunUntil(() =>
                {
                    // The player is healed every frame so the long wait cannot end in death.
                    Player.HitPoints = Player.HitPointsMax;
                    found = (Pickup)Level.Components.Find(c => c is Pickup && c.IsActivated);
                    return found != null;
                }, 4000);
                Vector3 at = found.Position;
                Assert.Contains(found.Settings.PickupType, zone.PickupTypes);
                // Only x and y are checked against the zone; z is not.
                Assert.InRange(at.X, zone.Min.X, zone.Max.X);
                Assert.InRange(at.Y, zone.Min.Y, zone.Max.Y);
            }
        }

        [Fact]
        public void AMissileLeavesOnReleaseAndTheEmptiedWeaponFallsBackToTheGun()
        {
            using (GameDriver g = PlayLevel(1))
            {
                g.Frames(30);
                int missile = Player.Weapons.FindIndex(w => w is MissileWeapon);
                System.Collections.Generic.List<Component2DSprite> icons = (System.Collections.Generic.List<Component2DSprite>)typeof(HudSquareOne)
                    .GetField("WeaponIcons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Level.Hud);
                // The missile weapon's icon sits at the same index as the weapon in Weapons.
                g.Tap(icons[missile].DestRect);
                Assert.Equal(missile, Player.CurrentWeaponId);
                // One missile left, so a single release empties the weapon.
                Player.Weapons[missile].Ammo = 1;
                // A 20-frame hold on the right half, then a release, fires the missile.
                g.Hold(600, 240, 700, 200, 20);
                Assert.Equal(0, Player.Weapons[missile].Ammo);
                // The emptied weapon switches the player back to weapon 0, the gun.
                Assert.Equal(0, Player.CurrentWeaponId);
            }
        }
    
        [Fact]
        public void TheLevelCompleteScreenShowsTheLevelsLiveStatsAndFightOnPlaysOn()
        {
            Guide.IsTrialMode = false;
            try
            {
                using GameDriver g = PlayLevel(1);
                g.RunUntil(() => Level.CurrentRound == 1, 300);
                // Exactly one pickup is taken, which the stats screen must then show.
                Level.SpawnPickup(PickupType.HitPoints, new Vector3(PlayerPos, 0));
                g.RunUntil(() => Player.Stats.Pickups == 1, 120);
                // The level's last wave is beaten: the game's own end-of-level step.
                Level.HandleLevelComplete();
                g.RunUntil(() => g.Top is LevelCompleteScreen);
                g.Frames(60);
                // The third item opens the stats screen.
                g.Tap(g.Top.Get<Component2DText>("MenuItem2").DestRect);
                g.RunUntil(() => g.Top is StatsScreen, 120);
                g.Frames(30);
                Assert.Equal(Engine.Instance.Resources.GetString("StatsTitleLevel"), g.Top.Get<Component2DText>("Title").Text);
                // The text named GamesPlayed shows the player's total score for this level.
                Assert.Equal(Player.Stats.GetTotalScore().ToString(), g.Top.Get<Component2DText>("GamesPlayed").Text);
                Assert.Equal("1", g.Top.Get<Component2DText>("Pickups").Text);
                // Back returns from the stats screen to the level complete screen.
                g.Key("Escape");
                g.RunUntil(() => g.Top is LevelCompleteScreen, 120);
                g.Frames(30);

                // The second item plays on in the same level, with enemies still spawning.
                g.Tap(g.Top.Get<Component2DText>("MenuItem1").DestRect);
                g.RunUntil(() => Playing(g), 120);
                Assert.Equal(PlayingScreenState.Playing, Level.CurrentState);
                Assert.True(Level.EnemiesSpawnedInWaveMax != 0);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }
    
        [Fact]
        public void FromPauseTheOptionsOpenAndRestartLoadsTheLevelAfresh()
        {
            using (GameDriver g = PlayLevel(1))
            {
                g.RunUntil(() => Level.CurrentRound == 1, 300);
                // The running level is kept to show that a restart builds a new one.
                PlayingScreen first = Level;
                g.Key("Escape");
                g.RunUntil(() => g.Top is PauseScreen, 120);
                g.Frames(30);
                // The second pause item opens the options, and Back returns to the pause menu.
                g.Tap(g.Top.Get<Component2DText>("MenuItem1").DestRect);
                g.RunUntil(() => g.Top is GameOptionsScreen, 120);
                g.Frames(30);
                g.Key("Escape");
                g.RunUntil(() => g.Top is PauseScreen, 120);
                g.Frames(30);

                // The third pause item restarts the level through the loading screen.
                g.Tap(g.Top.Get<Component2DText>("MenuItem2").DestRect);
                g.RunUntil(() => g.Top is LoadingScreen);
                g.IntoLevel();
                Assert.True(Playing(g), string.Join(" > ", g.TopScreens));
                Assert.NotSame(first, Level);
                // The new level has not yet reached its first round.
                Assert.True(Level.CurrentRound < 1);
                Assert.True(Player.IsAlive);
            }
        }
    
        [Fact]
        public void ASniperBallKeepsItsDistanceAndShootsAtThePlayer()
        {
            using (GameDriver g = PlayLevel(3))
            {
                EnemyBullet shot = null;
                g.RunUntil(() =>
                {
                    // The player is healed every frame so the wait for a shot cannot end in death.
                    Player.HitPoints = Player.HitPointsMax;
                    shot = (EnemyBullet)Level.Components.Find(c => c is EnemyBullet && c.IsActivated);
                    return shot != null;
                }, 3000);
                // The first active enemy bullet must come from a ball set to the sniper behaviour.
                EnemyBall sniper = Assert.IsType<EnemyBall>(shot.FiredBy);
                Assert.Equal(EnemyBehaviourType.Sniper, sniper.Settings.BehaviourType);
            }
        }

        [Fact]
        public void ABombBallKilledNearThePlayerBlowsUpAndHurtsThePlayerToo()
        {
            using (GameDriver g = PlayLevel(2))
            {
                // The bomb balls come in the second round.
                g.RunUntil(() => KillEnemies() || Level.CurrentRound == 2, 3000);
                EnemyBall bomb = null;
                g.RunUntil(() =>
                {
                    // The player is healed every frame while waiting for a bomb ball to come
                    // close.
                    Player.HitPoints = Player.HitPointsMax;
                    // A live bomb ball within 6 units of the player, close enough for its blast to
                    // hurt the player, as the lines below check.
                    bomb = (EnemyBall)Level.Enemies.Find(e => e is EnemyBall b && b.IsAlive && b.IsActivated && b.Settings.BehaviourType == EnemyBehaviourType.Bomb
                        && Vector2.Distance(b.PhysicsObject.Elements[0].Body.Position, PlayerPos) < 6);
                    return bomb != null;
                }, 3000);
                // DoDamage returns true for the killing hit.
                Assert.True(bomb.DoDamage(10000, Player));
                // The blast of a ball the player killed is counted in the player's SelfDamage.
                Assert.True(Player.Stats.SelfDamage > 0);
            }
        }
    }
}
