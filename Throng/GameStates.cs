using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Arands.GameState;
using Arands.Core;
using System.IO;

namespace Throng
{
    //Pickup data
    public struct PickupState 
    { 
        public PickupType Type;
        public Vector3 Position;
        public float TimeLeft;

        /// <summary>
        /// Field order here is the save format: Read must consume the same fields in the same
        /// order, and any change needs CURRENT_VERSION bumped.
        /// </summary>
        internal static void Write (BinaryWriter w, PickupState ps)
        {
            w.Write ((int)ps.Type);
            w.Write (ps.Position.X);
            w.Write (ps.Position.Y);
            w.Write (ps.Position.Z);
            w.Write (ps.TimeLeft);
        }
        
        /// <summary>
        /// Mirrors Write field for field. The type is cast straight from the stored int, so an id
        /// outside PickupType still gives an enum value without throwing.
        /// </summary>
        internal static PickupState Read (BinaryReader r)
        {
            PickupState ps = new PickupState ();
            ps.Type = (PickupType)r.ReadInt32 ();
            ps.Position.X = r.ReadSingle ();
            ps.Position.Y = r.ReadSingle ();
            ps.Position.Z = r.ReadSingle ();
            ps.TimeLeft = r.ReadSingle ();
            return ps;
        }
    }

    //Thrown bomb/missile data
    public struct ProjectileState 
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public float Rotation;
        public float TimeLeft;
        
        /// <summary>
        /// Used for both bombs and missiles. For bombs TimeLeft holds the fuse countdown, for
        /// missiles their remaining Life.
        /// </summary>
        internal static void Write (BinaryWriter w, ProjectileState ps)
        {
            w.Write (ps.Position.X);
            w.Write (ps.Position.Y);
            w.Write (ps.Velocity.X);
            w.Write (ps.Velocity.Y);
            w.Write (ps.Rotation);
            w.Write (ps.TimeLeft);
        }
        
        internal static ProjectileState Read (BinaryReader r)
        {
            ProjectileState ps = new ProjectileState ();
            ps.Position.X = r.ReadSingle ();
            ps.Position.Y = r.ReadSingle ();
            ps.Velocity.X = r.ReadSingle ();
            ps.Velocity.Y = r.ReadSingle ();
            ps.Rotation = r.ReadSingle ();
            ps.TimeLeft = r.ReadSingle ();
            return ps;
        }
    }

    //Uncollected crate data
    public struct CrateState
    {
        public int CrateId;
        public int SpawnPosId;
        public double NextSpawnTime;
        
        /// <summary>
        /// NextSpawnTime is written as a double (8 bytes), so Read must use ReadDouble, not
        /// ReadSingle.
        /// </summary>
        internal static void Write (BinaryWriter w, CrateState cs)
        {
            w.Write (cs.CrateId);
            w.Write (cs.SpawnPosId);
            w.Write (cs.NextSpawnTime);
        }
        
        internal static CrateState Read (BinaryReader r)
        {
            CrateState cs = new CrateState ();
            cs.CrateId = r.ReadInt32 ();
            cs.SpawnPosId = r.ReadInt32 ();
            cs.NextSpawnTime = r.ReadDouble ();
            return cs;
        }
    }
    
    ///Records the high score that a player has just got 
    ///before exiting while the high score screen is still active
    public class HighscoreScreenState
    {
        public Highscores.Highscore LastHighscoreEntry;
        public int ScopeId, LevelId;
        public int[] PageIds = new int[4];
        public int[] PageIdsMax = new int[4];
        public int PlayerCount = 1;
    }

    ///State of menu system
    public class MenuSystemState
    {
        public static MenuSystemState Current;

        /// <summary>
        /// Screen names in stack order, bottom first. Apply uses the index to line them up with the
        /// engine's active stack.
        /// </summary>
        public List<string> ActiveScreens = new List<string>();
        /// <summary>
        /// Keyed by screen name, so two active screens with the same name keep only the last saved
        /// state.
        /// </summary>
        public Dictionary <string, object> ScreenStates = new Dictionary<string,object>();

        ///Loads all of the states from the currently active screens in the engine
        public static MenuSystemState GetCurrent ()
        {
            MenuSystemState ms = new MenuSystemState ();
            
            foreach (GameScreen gs in Engine.Instance.GameScreens.ActiveStates) {
                ms.ActiveScreens.Add (gs.Name);
                object state = gs.SaveState ();
                
                if (state != null) {
                    ms.ScreenStates [gs.Name] = state;
                }
            }
            
            return ms;
        }
        
        ///Applies this menu state to the active screens
        public void Apply ()
        {
            //Fetch any Screens/KeyboardInputSequences that have been queued to be added 
            //so they can be examined. NB only want new BaseScreans on active screen state but also want
            //to know about those other things, hence we need to do this
            Engine.Instance.GameScreens.ProcessAddRemoveInserts ();
            
            // Transient screens (pause, resume, credits, loading) are never recreated, and
            // FullVersion only comes back in trial mode.
            for (int i = 0; i < ActiveScreens.Count; i++) {
                if (ActiveScreens [i] != "Pause" &&
                    ActiveScreens [i] != "Resume" &&
                    ActiveScreens [i] != "Credits" &&
                    ActiveScreens [i] != "LoadingScreen" &&
                    //Can't show full version if we get here and it isn't trial mode
                    (Engine.Instance.IsTrialMode ||
                    ActiveScreens [i] != "FullVersion")) {
                    GameScreen gs = Engine.Instance.GameScreens [ActiveScreens [i]];
                    
                    // Past the end of the live stack the screen is simply pushed.
                    // ProcessAddRemoveInserts runs before RestoreState so the screen is in the
                    // stack when its state is applied.
                    if (i >= Engine.Instance.GameScreens.ActiveStates.Count) {
                        gs.Activate ();
                        Engine.Instance.GameScreens.ProcessAddRemoveInserts ();
                        ApplyScreenState (gs);
                    } else if (Engine.Instance.GameScreens.ActiveStates [i].Name != ActiveScreens [i]) {
                        int addIndex = Engine.Instance.GameScreens.ActiveStates.Count - i;
                        gs.Activate (addIndex);
                        Engine.Instance.GameScreens.ProcessAddRemoveInserts ();
                        ApplyScreenState (gs);
                    }
                }
            }
            
            // Ads stay off whenever a menu rather than the hud ends up on top after restore.
            if (Engine.Instance.GameScreens.PeekState ().Name != "hud") {
                AdController.CanShowAds = false;
            }
        }
        
        private void ApplyScreenState (GameScreen gs)
        {
            object savedState;
            // A screen with no saved state keeps whatever state Activate gave it.
            if (ScreenStates.TryGetValue (gs.Name, out savedState)) {
                gs.RestoreState (savedState);
            }
        }
    }
    
    ///State of a player in the playing screen.
    ///Also, enemies' weapons are separate.
    public class InProgressPlayerState
    {
        public PlayerLevelStatistics Stats = new PlayerLevelStatistics ();
        public int PlayerNumber, CharacterId;
        public Vector3 PlayerPos;
        public bool PlayerAlive;
        public Vector2 CurrentAimDirection;
        public int CurrentWeaponId;
        public float HitPoints;
        public float SpecialShieldTime, SpecialSpeedTime;

        public List<int> AmmoAmounts = new List<int> ();
        public List<ProjectileState> SpawnedBombs = new List<ProjectileState> ();
        public List<ProjectileState> SpawnedMissiles = new List<ProjectileState> ();

        /// <summary>
        /// PlayerAlive is written after Stats, not with the other player fields. Read has to follow
        /// exactly this order.
        /// </summary>
        internal void Write (BinaryWriter w)
        {
            //Write player states
            w.Write (PlayerNumber);
            w.Write (CharacterId);
            w.Write (PlayerPos.X);
            w.Write (PlayerPos.Y);
            w.Write (PlayerPos.Z);
            w.Write (CurrentAimDirection.X);
            w.Write (CurrentAimDirection.Y);
            w.Write (CurrentWeaponId);
            w.Write (HitPoints);
            w.Write (SpecialShieldTime);
            w.Write (SpecialSpeedTime);
        
            //Write player performance statistics
            Stats.Write (w);

            //Write player weapon states
            w.Write (PlayerAlive);
        
            //Write other DynamicThings
            InProgressLevelState.WriteList <int> (AmmoAmounts, w, InProgressLevelState.WriteInt);
            InProgressLevelState.WriteList <ProjectileState> (SpawnedBombs, w, ProjectileState.Write);
            InProgressLevelState.WriteList <ProjectileState> (SpawnedMissiles, w, ProjectileState.Write);
        }

        /// <summary>
        /// Fields are read in the order Write produced them. The lists are replaced outright rather
        /// than appended to.
        /// </summary>
        internal void Read (BinaryReader r) //This should be called before ComponentId is changed to Engine instance
        {
            //Read player states
            PlayerNumber = r.ReadInt32 ();
            CharacterId = r.ReadInt32 ();
            PlayerPos.X = r.ReadSingle ();
            PlayerPos.Y = r.ReadSingle ();
            PlayerPos.Z = r.ReadSingle ();
            CurrentAimDirection.X = r.ReadSingle ();
            CurrentAimDirection.Y = r.ReadSingle ();
            CurrentWeaponId = r.ReadInt32 ();
            HitPoints = r.ReadSingle ();
            SpecialShieldTime = r.ReadSingle ();
            SpecialSpeedTime = r.ReadSingle ();
        
            //Read player performance statistics
            Stats.Read (r);

            //Read player weapon states
            PlayerAlive = r.ReadBoolean ();

            //Read other DynamicThings
            AmmoAmounts = InProgressLevelState.ReadList <int> (r, InProgressLevelState.ReadInt);
            SpawnedBombs = InProgressLevelState.ReadList <ProjectileState> (r, ProjectileState.Read);
            SpawnedMissiles = InProgressLevelState.ReadList <ProjectileState> (r, ProjectileState.Read);
        }

        /// <summary>
        /// Only bombs and missiles owned by this player's own managers are captured, so another
        /// player's projectiles are not saved twice.
        /// </summary>
        internal static InProgressPlayerState GetCurrent (BallsPlayer player, PlayingScreen ps)
        {
            InProgressPlayerState state = new InProgressPlayerState ();

            //Set player states
            state.PlayerAlive = player.IsAlive;
            state.PlayerNumber = player.PlayerNumber;
            state.CharacterId = player.CharacterId;
            state.Stats = player.Stats;
            state.PlayerPos = new Vector3 (player.Position2d, player.Depth);
            state.CurrentAimDirection = player.CurrentAimDirection;
            state.CurrentWeaponId = player.CurrentWeaponId;
            state.HitPoints = player.HitPoints;
            state.SpecialShieldTime = player.SpecialShieldTime;
            state.SpecialSpeedTime = player.SpecialSpeedTime;

            //Set player weapon states
            foreach (Weapon weapon in player.Weapons) {
                state.AmmoAmounts.Add (weapon.Ammo);
            }
        
            //Get remaining DynamicThings
            BombWeapon bw = player.GetWeapon <BombWeapon> ();
            MissileWeapon mw = player.GetWeapon <MissileWeapon> ();

            foreach (Component c in ps.Components) {
                Bomb bomb = c as Bomb;
                MissileProjectile mp;

                //Bomb thrown
                if (bomb != null && (object)bomb.Manager == (object)bw.bombManager &&
                    (bomb.CountdownTimer > 0) && //Let it explode if it's about to blow (chance to blow 
                    bomb.IsActivated &&
                    !bomb.IsCountingDownToDeactivate && //Do not include de-activating bombs (explosion anims)
                    (object)bomb != (object)bw.holdingBomb) { //Not still holding the thing (no going back in time)
                    ProjectileState bombState = new ProjectileState ();
                    bombState.Position = bomb.body.Position;
                    bombState.Rotation = bomb.body.Rotation;
                    bombState.Velocity = bomb.body.LinearVelocity;
                    bombState.TimeLeft = bomb.CountdownTimer;
                    state.SpawnedBombs.Add (bombState);
                } else if ((mp = c as MissileProjectile) != null &&
                    (object)mp.Manager == (object)mw.missileManager &&
                    mp.IsActivated &&
                    !mp.IsCountingDownToDeactivate &&
                    mp.Life > 0) {
                    ProjectileState missileState = new ProjectileState ();
                    missileState.Position = mp.body.Position;
                    // Missiles keep their angle in Rotation.Z rather than on the physics body, and
                    // ApplyToLevel turns it back into a direction.
                    missileState.Rotation = mp.Rotation.Z;
                    missileState.Velocity = mp.body.LinearVelocity;
                    missileState.TimeLeft = mp.Life;
                    state.SpawnedMissiles.Add (missileState);
                }
            }
            return state;
        }
        
        /// <summary>
        /// Players with no matching PlayerNumber on the screen are skipped silently.
        /// </summary>
        internal void ApplyToLevel (PlayingScreen ps)
        {
            BallsPlayer bp = ps.Players.Find (p => p.PlayerNumber == PlayerNumber) as BallsPlayer;
            if (bp == null)
                return;

            //If the player was dead then disable components from the playing screen
            if (!PlayerAlive) {
                ps.DeadPlayers.Add (bp);
                ps.RemoveComponent (bp);
            }

            //Apply player states
            bp.isAlive = PlayerAlive;
            bp.Stats = Stats;
            bp.Position = PlayerPos;
            bp.Position2d = new Vector2 (PlayerPos.X, PlayerPos.Y);
            bp.CurrentAimDirection = CurrentAimDirection;
            bp.Depth = PlayerPos.Z;
            bp.SetWeaponId (CurrentWeaponId);
            bp.HitPoints = HitPoints;
            bp.SpecialShieldTime = SpecialShieldTime;
            bp.SpecialSpeedTime = SpecialSpeedTime;

            //Apply player weapon states and player other dynamic things states
            int weaponNo = 0;
            // Ammo is matched to weapons by list index, so the weapon order must be the same as
            // when the game was saved.
            for (; weaponNo < AmmoAmounts.Count; weaponNo++) {
                bp.Weapons [weaponNo].Ammo = AmmoAmounts [weaponNo];
            }

            BombWeapon bw = bp.GetWeapon <BombWeapon> ();
            foreach (ProjectileState bombState in SpawnedBombs) {
                Bomb b = bw.bombManager.Fetch ();
                b.Activate (bp.Screen);
                // The fuse is lit with the saved time left. The zero-velocity Throw puts the bomb
                // into its thrown state, and the body values set after it replace whatever Throw
                // set.
                b.LightFuse (bombState.TimeLeft);
                b.Throw (Vector2.Zero); //Hack so we can override velocity
                b.body.Position = bombState.Position;
                b.body.Rotation = bombState.Rotation;
                b.body.LinearVelocity = bombState.Velocity;
            }
            
            MissileWeapon mw = bp.GetWeapon <MissileWeapon> ();
            foreach (ProjectileState missileState in SpawnedMissiles) {
                MissileProjectile m = mw.missileManager.Fetch ();
                Vector2 dirn = VectorUtils.GetDirectionFromAngle (missileState.Rotation);
                Vector2 pos = missileState.Position;
                // Fire is given the thrust along the saved angle, then the saved velocity and
                // remaining life are put back on top of it.
                m.Force = dirn * m.Settings.ThrustForce;
                m.Fire (ref pos, ref dirn);
                m.body.LinearVelocity = missileState.Velocity;
                m.Life = missileState.TimeLeft;
            }
        }
    }
    
    /// <summary>
    /// Mostly complete state of the playing screen from when the level was left (and saved)
    /// </summary>
    public class InProgressLevelState
    {
        /// <summary>
        /// Read stores the version number but never checks it, so any version change needs matching
        /// handling in Read.
        /// </summary>
        public static int        CURRENT_VERSION = 1; //Increment this whenever adding new data to the level state
        public int               VersionNumber;

        //Basic params
        public int               LevelId;
        public double            LevelTime;
        public int               RoundId;
        public int               EnemiesKilled, EnemiesSpawned;
        public Vector3           CameraPos;
        public double            LastCrateSpawnTime;
        public PlayingScreenState     CurrentState;
        public double            EndTime;

        //DynamicThings
        public List<EnemyState>  SpawnedEnemies = new List<EnemyState> ();
        public List<PickupState> SpawnedPickups = new List<PickupState> ();
        public List<CrateState>  SpawnedCrates = new List<CrateState> ();

        //Player states
        public List<InProgressPlayerState> PlayerStates = new List<InProgressPlayerState> ();

        public InProgressLevelState ()
        {
            VersionNumber = CURRENT_VERSION;
        }

        //Writes an object to an IsolatedStorageFile
        internal void Write (BinaryWriter w)
        {
            //basic params

            w.Write (VersionNumber);
            w.Write (LevelId);
            w.Write (LevelTime);
            w.Write (RoundId);
            w.Write (EnemiesKilled);
            w.Write (EnemiesSpawned);
            w.Write (CameraPos.X);
            w.Write (CameraPos.Y);
            w.Write (CameraPos.Z);
            w.Write (LastCrateSpawnTime);
            
            //DynamicThings
            WriteList <EnemyState> (SpawnedEnemies, w, EnemyState.Write);
            WriteList <PickupState> (SpawnedPickups, w, PickupState.Write);
            WriteList <CrateState> (SpawnedCrates, w, CrateState.Write);
            
            // CurrentState and EndTime are written after the crate list. Read must keep the same
            // position.
            w.Write ((int)CurrentState);
            w.Write (EndTime);
            
            //Player states
            w.Write (PlayerStates.Count); //Get amount we need to read back
            foreach (InProgressPlayerState pState in PlayerStates)
                pState.Write (w);
        }

        //Reads an object from an IsolatedStorageFile
        internal void Read (BinaryReader r)
        {
            //basic params

            VersionNumber = r.ReadInt32 ();
            LevelId = r.ReadInt32 ();
            LevelTime = r.ReadDouble ();
            RoundId = r.ReadInt32 ();
            EnemiesKilled = r.ReadInt32 ();
            EnemiesSpawned = r.ReadInt32 ();
            CameraPos.X = r.ReadSingle ();
            CameraPos.Y = r.ReadSingle ();
            CameraPos.Z = r.ReadSingle ();
            LastCrateSpawnTime = r.ReadDouble ();
            
            //DynamicThings
            SpawnedEnemies = ReadList <EnemyState> (r, EnemyState.Read);
            SpawnedPickups = ReadList <PickupState> (r, PickupState.Read);
            SpawnedCrates = ReadList <CrateState> (r, CrateState.Read);
            
            CurrentState = (PlayingScreenState)r.ReadInt32 ();
            EndTime = r.ReadDouble ();
            
            //Player states
            int playerCount = r.ReadInt32 ();
            for (int i = 0; i < playerCount; i++) {
                InProgressPlayerState pState = new InProgressPlayerState ();
                pState.Read (r);
                PlayerStates.Add (pState);
            }
        }
        
        ///Convenience methods for serializing

        internal static List <T> ReadList <T> (BinaryReader r, Func <BinaryReader, T> readFunc) where T : struct
        {
            // The count read from the stream is also used as the initial capacity, so a negative
            // count throws here.
            int count = r.ReadInt32 ();
            List <T> list = new List<T> (count);
            for (int i = 0; i < count; i++) {
                list.Add (readFunc (r));
            }
            return list;
        }
        
        internal static void WriteList <T> (List <T> list, BinaryWriter w, Action <BinaryWriter, T> writeFunc) where T : struct
        {
            w.Write (list.Count);
            for (int i = 0; i < list.Count; i++) {
                writeFunc (w, list [i]);
            }
        }
        
        internal static void WriteInt (BinaryWriter w, int val) 
        { 
            w.Write (val);
        }
        
        internal static int ReadInt (BinaryReader r) 
        { 
            return r.ReadInt32 ();
        }

        ///Loads current state from relevant game classes
        public static InProgressLevelState GetCurrent ()
        {
            PlayingScreen ps = Engine.Instance.GameScreens.GetScreen <PlayingScreen> ();
            if (ps == null)
                return null;
        
            //Data for basic params
            InProgressLevelState state = new InProgressLevelState ();

            //Player states
            foreach (Player p in ps.Players) {
                // Players that are not BallsPlayer pass null to GetCurrent, which then
                // dereferences it.
                state.PlayerStates.Add (InProgressPlayerState.GetCurrent (p as BallsPlayer, ps));
            }
            // Dead players are added only if they are not also still in Players, so no player is
            // saved twice.
            foreach (Player p in ps.DeadPlayers) {
                if (!ps.Players.Contains (p))
                    state.PlayerStates.Add (InProgressPlayerState.GetCurrent (p as BallsPlayer, ps));
            }

            //Cut out if there are no players
            if (state.PlayerStates.Count == 0)
                return null;
        
            state.LevelId = GameSettings.Instance.CurrentLevelId;
            state.CurrentState = ps.CurrentState;
            state.EndTime = ps.EndTime;
            state.LevelTime = ps.TotalTimeInLevel;
            state.RoundId = ps.CurrentRound;
            state.EnemiesKilled = ps.EnemiesKilledInRound;
            state.EnemiesSpawned = ps.EnemiesSpawnedInWave;
            state.CameraPos = Engine.Instance.Camera.TargetPos;

            //Data for dynamic things
            foreach (Component c in ps.Components) {
                if (c is EnemyShip || c is EnemyBall) {
                    ThrongEntity e = c as ThrongEntity;
                    // Enemies that are dying or deactivating are skipped so they do not come back
                    // after a restore.
                    if (e.IsAlive && !e.IsCountingDownToDeactivate) { //Do not make stuff that might go away in next update
                        EnemyState es = new EnemyState ();
                        // The component id is the index into DefaultComponents that ApplyToLevel
                        // uses to find the prototype again.
                        es.ComponentId = e.Id;
                        es.Health = e.HitPoints;
                        es.Position = new Vector3 (e.Position2d, e.Depth);
                        es.Velocity = e.Velocity2d;
                        state.SpawnedEnemies.Add (es);
                    }
                }
            }
        
            foreach (Component c in ps.Components) {
                Pickup p = c as Pickup;
                if (p != null && p.IsAlive) {
                    PickupState pickupState = new PickupState ();
                    pickupState.Position = new Vector3 (p.Position2d, p.Depth);
                    pickupState.Type = p.Settings.PickupType;
                    pickupState.TimeLeft = p.TimeLeft;
                    state.SpawnedPickups.Add (pickupState);
                }
            }
        
            CrateSpawner cs = ps.Get <CrateSpawner> ();
            if (cs != null) {
                state.LastCrateSpawnTime = cs.LastSpawnTime;
            }
            
            foreach (Component c in ps.Components) {
                Crate crate = c as Crate;
                if (crate != null && crate.IsAlive) {
                    CrateState crateState = new CrateState ();
                    crateState.CrateId = c.Id;
                    crateState.SpawnPosId = crate.LastSpawnerId;
                    crateState.NextSpawnTime = crate.NextSpawnTime;
                    state.SpawnedCrates.Add (crateState);
                }
            }
        
            return state;
        }
        
        //Apply the params in this state to the playing screen
        //This should be done before releasing and re-allocating the DynamicThings/crate state
        //NB Call Deserialize before this obviously
        public void ApplyToLevel ()
        {
            // Problems are collected here and logged once at the end, so one bad entry never stops
            // the rest of the restore.
            string msg = "";
            
            //Fix up the level state
            PlayingScreen ps = Engine.Instance.GameScreens.GetScreen <PlayingScreen> ();
            if (ps == null)
                return;
        
            ps.TotalTimeInLevel = LevelTime;
            ps.CurrentState = CurrentState;
            // A level saved during game over has its end time reset to the current level time, and
            // ads are turned off.
            if (CurrentState == PlayingScreenState.EndingGameOver) {
                //Ban the ad controller
                AdController.CanShowAds = false;
                ps.EndTime = ps.TotalTimeInLevel;
            } else {
                ps.EndTime = EndTime;
            }
            
            //Add enemies to bring up to current round
            while (ps.CurrentRound != RoundId) { //Symmetry with TargetRound is incase no enemies left or something
                ps.CurrentRound++;
                ps.AddEnemiesForWave ();
            }

            //Provide compatibility with the most recent version of the game with ads removed from the game
            if (!Engine.Instance.IsTrialMode && 
                ps.CurrentRound > ps.LevelSettings.TargetRound) {
                GameSettings.Instance.Status.UnlockNextLevel (GameSettings.Instance.CurrentLevelId);
            }
            
            //Play the last seconds of the level music when was in the last round
            if (RoundId == ps.LevelSettings.TargetRound - 1 && 
                ps.LevelSettings.LastRoundSongId >= 0)
                Engine.Instance.Audio.PlaySong (ps.LevelSettings.LastRoundSongId, 2f);
        
            //Spawn enemies
            foreach (EnemyState es in SpawnedEnemies) {
                // An index outside DefaultComponents throws here. Only a wrong type is logged and
                // skipped.
                ThrongEntity e = ps.DefaultComponents [es.ComponentId] as ThrongEntity;
                
                if (e == null) {
                    msg += "Expected ThrongEntity for ComponentId " + es.ComponentId + "\n";
                    continue;
                }
                
                //Fetch out the clone to use from their clone queues, then copy over any relevant 
                //properties (for EnemyShip they are in the shared base class, for EnemyBall they aren't)
                if (e is EnemyShip) {
                    CacheQueue<ThrongEntity> eQueue;
                    if (ps.EntityPool.TryGetValue (e.GetType ().FullName, out eQueue)) {
                        e = eQueue.Fetch (e);
                        (e as EnemyShip).isActivateDelayed = false;
                    } else {
                        msg += "Unable to find ThrongEntities cache for " + e.GetType ().FullName + "\n";
                        continue; //Unable to find an entry in the dictionary for some reason
                    }
                } else if (e is EnemyBall) {
                    // The fetched ball is only checked for null. The position and other fields
                    // below are still set on the prototype e.
                    EnemyBall eb = ps.EnemyPool.Fetch (e as Enemy) as EnemyBall;
                    if (eb == null) {
                        msg += "Did not find specific EnemyBall in screen EnemyPool\n";
                        continue;
                    }
                }
                
                //Apply thrownEntity specific stuff to enemy entity/entities
                e.Position = es.Position;
                e.Position2d = new Vector2 (es.Position.X, es.Position.Y);
                e.Velocity2d = es.Velocity;
                e.Depth = es.Position.Z;
                // Activate runs before HitPoints is set, so activation cannot overwrite the saved
                // health.
                e.Activate (ps);
                e.HitPoints = es.Health;
            }
            
            // Wave counters are set after the enemies are activated, so the saved counts win over
            // any counting done during activation.
            ps.EnemiesKilledInRound = EnemiesKilled;
            ps.EnemiesSpawnedInWave = EnemiesSpawned;
        
            foreach (PickupState pp in SpawnedPickups) {
                Pickup p = ps.SpawnPickup (pp.Type, pp.Position);
                p.TimeLeft = pp.TimeLeft;
            }
        
            //We need to spawn crates otherwise won't add to appropriate cost tables etc
            CrateSpawner spawner = ps.Get <CrateSpawner> ();

            if (spawner != null) {                  //Not available in boss levels etc so do not do this there
                // Reset clears the spawner's tables and last spawn time, so both must be done
                // before the saved time and crates are put back.
                spawner.Reset ();                   //Reset tables etc, reset lastSpawnTime
                spawner.LastSpawnTime = LastCrateSpawnTime;

                foreach (CrateState cs in SpawnedCrates) {
                    Crate c = ps.DefaultComponents [cs.CrateId] as Crate;
                    if (c == null) {
                        Component co = ps.DefaultComponents [cs.CrateId];
                        msg += string.Format ("Expected Crate for ComponentId {0}, got {1}\n", cs.CrateId, co != null ? co.GetType ().FullName : "null");
                    } else {
                        spawner.SpawnCrate (c, cs.SpawnPosId);
                        c.NextSpawnTime = cs.NextSpawnTime;
                    }
                }
            }
            
            Engine.Instance.Camera.TargetPos = CameraPos;
            Engine.Instance.Camera.Position = CameraPos;
            // Target and position are both set, and an update with zero elapsed time snaps the
            // camera into place with no pan.
            Engine.Instance.Camera.Update (0); 

            //Set player states
            foreach (InProgressPlayerState pState in PlayerStates)
                pState.ApplyToLevel (ps);
            
            // One update with zero elapsed time settles the restored state without moving the
            // simulation forward.
            Engine.Instance.TimeDelta = 0;
            ps.Update ();

            if (!string.IsNullOrEmpty (msg)) {
                OnlineScores.Mogade.LogError (string.Format ("Failed to apply level {0} state to level {1} in round {2}", this.LevelId, GameSettings.Instance.CurrentLevelId, this.RoundId), msg);
            }
        }
    }
}
