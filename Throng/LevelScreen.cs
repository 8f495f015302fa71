/*
 * Runs one level of play. It owns the 2D physics simulator, keeps typed lists of players, enemies,
 * ships, platforms and sensors, and holds preallocated pools of enemies, entities, pickups,
 * bullets, particles, explosions and debris. Initialize builds all of this from LevelSettings and
 * the game settings, filling the pools up front; the Spawn methods later fetch from those pools
 * and RemoveComponent hands components back, so objects are reused during play rather than
 * created. Update recomputes the screen and culling rectangles from the camera and picks one enemy
 * per frame for AI. DoExplosion applies area damage, using terrain ray tests for line of sight,
 * and the highscore methods pick the best player and submit a score, either at once or after
 * asynchronous name entry. RemoveLevel tears down the related screens and can unload the level
 * content, which is otherwise kept in a static field for the next LevelScreen to reuse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Arands.Core;
using Arands.GameState;
using Arands.Util;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Highscores;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Throng
{
    /// <summary>
    /// Extends GameScreen: component add and remove go through the base class first, and the
    /// overrides below add the typed lists and pooling on top.
    /// </summary>
    public class LevelScreen : GameScreen
    {
        public static int TIMER_TOTALFRAMETIME = 0;
        public static int TIMER_DRAWLEVEL3D = 100;
        public static int TIMER_DRAWLEVEL2D = 101;
        public static int TIMER_UPDATELEVEL = 102;
        public static int TIMER_UPDATEPHYSICS = 103;
        protected const int DFLT_SPEED_MULT = 256;

		/// <summary>
		/// Counts LevelScreen instances not yet finalized: the constructor increments it and the
		/// finalizer decrements it.
		/// </summary>
		private static int aliveCount = 0;
		/// <summary>
		/// Content tracker shared across LevelScreen instances. Initialize adopts it when it is
		/// set, and RemoveLevel(true) clears it, so content survives into the next level unless
		/// unloading is asked for.
		/// </summary>
		private static ContentTracker CurrentLevelContent = null;

        protected int speedMultiplier = LevelScreen.DFLT_SPEED_MULT;

        public string LevelName;

        public int NumPlayers = 1;
        public int MaxNumPlayers = 4;
        public bool CanEndLevel = true;

        /// <summary>
        /// Caps how many enemies SpawnEnemy takes from the pool per wave in Campaign mode; a value
        /// of 0 or less turns the cap off.
        /// </summary>
        public int EnemiesSpawnedInWaveMax = 10;
        public int EnemiesSpawnedInWaveMaxRoundInc = 10;
        public int CurrentRound = -1;
        
        protected bool unloaded;
        public double TotalTimeInLevel;
        public double LevelCompletedTime;
        public bool isFirstRender = true;
        public bool IsLevelPaused;
        public bool ShowTutorial;
        /// <summary>
        /// Counted up only when SpawnEnemy takes an enemy from the pool; recycled enemies do not
        /// add to it.
        /// </summary>
        public int EnemiesSpawnedInWave;
        /// <summary>
        /// Incremented by RemoveComponent for every Enemy removed, whatever the cause.
        /// </summary>
        public int EnemiesKilledInRound;

        public Random Rand = new Random();

        public PhysicsSimulator PhysicsSim2D;
        public List<Player> DeadPlayers = new List<Player>(4);
        public List<Player> Players = new List<Player>(4);
        public List<IDecoyPlayer> Decoys = new List<IDecoyPlayer>(10);
        public List<VisiblePoint> VisiblePoints = new List<VisiblePoint>(10);
        /// <summary>
        /// Index into Enemies of the enemy given AI this frame. It starts at -1 so the first Update
        /// selects index 0.
        /// </summary>
        private int enemyAICounter = -1;

        public List<Enemy> Enemies = new List<Enemy>(100);
        public List<EnemyShip> EnemyShips = new List<EnemyShip>(10);
        public List<Sensor> Sensors = new List<Sensor>(10);
        public List<EnemySpawnZone> EnemySpawnZones = new List<EnemySpawnZone>();
        public List<PlatformGroup> Platforms = new List<PlatformGroup>();
        public HudSquareOne Hud;

        /// <summary>
        /// Per debris class name, a list of debris sets. Each set holds one Debris per death-debris
        /// entry and is spawned as a whole.
        /// </summary>
        internal Dictionary<string, List<List<Debris>>> DebrisPool = new Dictionary<string, List<List<Debris>>>();
        /// <summary>
        /// Per class name, a queue of inactive Generic wave entities; RemoveComponent returns
        /// entities here by Settings.ClassName.
        /// </summary>
        public Dictionary<string, CacheQueue<ThrongEntity>> EntityPool = new Dictionary<string, CacheQueue<ThrongEntity>>();
        public CacheQueue<Enemy> EnemyPool = new CacheQueue<Enemy>();
        /// <summary>
        /// Indexed by (int)EnemyBulletType. Initialize creates exactly three queues, so bullet
        /// types must be 0 to 2.
        /// </summary>
        internal List<CacheQueue<EnemyBullet>> EnemyBulletPool = new List<CacheQueue<EnemyBullet>>();
        /// <summary>
        /// Keyed by (int)PickupType. A type without an entry cannot be spawned, and removing a
        /// pickup of such a type throws from the dictionary indexer.
        /// </summary>
        public Dictionary<int, Cache<Pickup>> PickupsPool = new Dictionary<int, Cache<Pickup>>();
        /// <summary>
        /// Second place RemoveComponent looks, by class name, when EntityPool has no queue for an
        /// entity.
        /// </summary>
        public Dictionary<string, CacheQueue<ThrongEntity>> DisabledForThisWave = new Dictionary<string, CacheQueue<ThrongEntity>>();

        /// <summary>
        /// Per wave id, the SharedEntity enemies created in Initialize; an entry exists only for
        /// waves that list enemies to add.
        /// </summary>
        public Dictionary<int, List<Enemy>> WaveEnemiesToAdd = new Dictionary<int, List<Enemy>>();
        public Dictionary<int, List<ThrongEntity>> WaveEntitiesToAdd = new Dictionary<int, List<ThrongEntity>>();

        internal CacheQueue<ExplodeSprite> ExplosionPool = new CacheQueue<ExplodeSprite>();
        internal CacheQueue<ExplodeSprite> ExplosionRedPool = new CacheQueue<ExplodeSprite>();

        /// <summary>
        /// Keyed by (int)ParticleType and filled in Initialize from LevelSettings.Particles.
        /// </summary>
        internal Dictionary<int, CacheQueue<LevelParticles>> ParticlePool = new Dictionary<int, CacheQueue<LevelParticles>>();

        public List<MessageScreen> MessageScreens = new List<MessageScreen>();

        public string BaseGamePath = "";

        /// <summary>
        /// The cull rectangle is the screen rectangle grown by a border; both are recomputed in
        /// every Update from the camera.
        /// </summary>
        public Vector2 CullMin;
        public Vector2 CullMax;
        public Vector2 ScreenMin;
        public Vector2 ScreenMax;

        internal bool playerAtLeft;
        internal bool playerAtRight;
        internal bool playerAtTop;
        internal bool playerAtBottom;

        public LevelSettings LevelSettings;
        public EnemyPath PathFinder;
        public VisibilityComponent Visibility;

        /// <summary>
        /// Setting this copies the chosen preset into bloomSettings, which must already exist;
        /// UpdateBloom creates it on first use.
        /// </summary>
        public int BloomSettingId
        {
            get { return bloomSettingId; }
            set
            {
                bloomSettingId = value;
                bloomSettings.SetFrom(BloomSettings.PresetSettings[bloomSettingId]);
            }
        }
        /// <summary>
        /// Snapshot of the bloom values at the moment a lerp starts, used as the lerp's fixed
        /// starting point.
        /// </summary>
        private BloomSettings bloomSettingSource = new BloomSettings();
        private bool bloomLerping;
        private float bloomLerpAmt;
        private float bloomLerpSpeed;
        private int bloomSettingIdTarget;
        protected int bloomSettingId;
        protected BloomSettings bloomSettings;

        private List<WarpSpriteDistorter> spriteDistorters = new List<WarpSpriteDistorter>();
        private List<ComponentParticleEmitter> particleDistorters = new List<ComponentParticleEmitter>();

        private List<Enemy> InitialEnemies = new List<Enemy>();
        /// <summary>
        /// Scratch list reused by the ray tests to avoid allocations. Each call clears it first, so
        /// its contents hold only until the next ray call.
        /// </summary>
        private List<Vector2> intersects = new List<Vector2>(10);

        /// <summary>
        /// showHighScores, onSetScoreComplete and highscorePlayer carry state from SetHighscore to
        /// the asynchronous HighscoreNameEntered callback; a second SetHighscore call before that
        /// callback runs replaces them.
        /// </summary>
        private bool showHighScores = true;
        private Action onSetScoreComplete;

        private Player highscorePlayer;

        /// <summary>
        /// Starts with gravity of 10 pointing down the Y axis; Initialize replaces it with
        /// LevelSettings.Gravity.
        /// </summary>
        public LevelScreen()
            : base()
        {
            aliveCount++;
            PhysicsSim2D = new PhysicsSimulator(-10f * Vector2.UnitY);
            PhysicsSim2D.BroadPhaseCollider = new SelectiveSweepCollider(PhysicsSim2D);
            // NarrowPhaseCollider is assigned through the type, so the SAT choice applies to every
            // simulator, not only this one.
            PhysicsSimulator.NarrowPhaseCollider = NarrowPhaseCollider.SAT;
        }

        ~LevelScreen()
        {
            aliveCount--;
        }

        private Component GetComponent(int id)
        {
            return DefaultComponents[id];
        }

        /// <summary>
        /// Registers with the base screen first, then files the component in the first typed list
        /// whose type test matches; once one matches, the later tests are skipped. Only Players is
        /// guarded against duplicates.
        /// </summary>
        public override void AddComponent(Component c)
        {
            base.AddComponent(c);
            if (c is Enemy)
            {
                Enemies.Add((Enemy)c);
                return;
            }
            if (c is EnemyShip)
            {
                EnemyShips.Add((EnemyShip)c);
                return;
            }
            if (c is Player)
            {
                if (!Players.Contains((Player)c)) { Players.Add((Player)c); }
                return;
            }
            if (c is PlatformGroup)
            {
                Platforms.Add((PlatformGroup)c);
                return;
            }
            if (c is Sensor)
            {
                Sensors.Add((Sensor)c);
                return;
            }
        }

        /// <summary>
        /// Undoes AddComponent and hands pooled objects back for the Spawn methods to reuse.
        /// Enemies, pickups and players return early. An EnemyShip leaves EnemyShips and then falls
        /// through to the class-name lookup, so it can be pooled like any other entity. An entity
        /// with no queue in EntityPool or DisabledForThisWave is simply dropped.
        /// </summary>
        public override void RemoveComponent(Component c)
        {
            base.RemoveComponent(c);
            if (c is ThrongEntity)
            {
                if (c is Enemy)
                {
                    Enemies.Remove((Enemy)c);
                    EnemyPool.Insert((Enemy)c);

                    // Every removal is counted, so an enemy removed for any reason counts as
                    // killed in the round.
                    EnemiesKilledInRound++;
                    return;
                }
                if (c is Pickup)
                {
                    PickupsPool[(int)((Pickup)c).Settings.PickupType].Insert((Pickup)c);
                    return;
                }
                if (c is Player)
                {
                    Players.Remove((Player)c);
                    return;
                }
                if (c is EnemyShip)
                {
                    EnemyShips.Remove((EnemyShip)c);
                }

                // Entities other than enemies, pickups and players are returned by their settings
                // class name, with EntityPool taking precedence over DisabledForThisWave.
                CacheQueue<ThrongEntity> queue;
                if (EntityPool.TryGetValue(((ThrongEntity)c).Settings.ClassName, out queue))
                {
                    queue.Insert((ThrongEntity)c);
                    return;
                }
                if (DisabledForThisWave.TryGetValue(((ThrongEntity)c).Settings.ClassName, out queue))
                {
                    queue.Insert((ThrongEntity)c);
                    return;
                }
                return;
            }

            if (c is LevelParticles)
            {
                ParticlePool[(int)((LevelParticles)c).Settings.ParticleType].Insert((LevelParticles)c);
                return;
            }

            if (c is ExplodeSprite)
            {
                // Red and normal explosions go back to separate queues so that SpawnExplodeSprite
                // can choose by colour.
                if (((ExplodeSprite)c).IsRed)
                {
                    ExplosionRedPool.Insert((ExplodeSprite)c);
                }
                else
                {
                    ExplosionPool.Insert((ExplodeSprite)c);
                }
                return;
            }

            if (c is PlatformGroup)
            {
                Platforms.Remove((PlatformGroup)c);
                return;
            }

            if (c is Sensor)
            {
                Sensors.Remove((Sensor)c);
                return;
            }
        }

        /// <summary>
        /// Builds the level in a fixed order, logging loading progress between stages: content
        /// tracker, players, level objects, visibility and path finding, wave enemies, then the
        /// explosion, bullet, pickup and particle pools. LevelSettings must be assigned before this
        /// is called.
        /// </summary>
        public override void Initialize()
        {
            LoadingProgress.LogProgress(0.05f, 0.1f);
            Input.PadDisconnected += OnPadDisconnected;

            PhysicsSim2D.Gravity = LevelSettings.Gravity;

            GraphicsDevice graphicsDevice = Engine.Instance.Device;

            GameSettings.Instance.Graphics.EnablePostProcessing = false;

            base.Initialize();

			// Reuses the static tracker from a previous level if RemoveLevel did not unload it.
			// Otherwise a new tracker rooted at BaseGamePath/Content/LevelPath is created and
			// published for the next LevelScreen.
			if ( CurrentLevelContent != null ) { content = CurrentLevelContent; }

			if (content == null)
            {
                content = new ContentTracker(Engine.Instance.Services);
                string path = Path.Combine(this.BaseGamePath,
                        Path.Combine("Content", LevelSettings.LevelPath));
                content.RootDirectory = path;
				CurrentLevelContent = Content;
            }

            LoadingProgress.LogProgress(0.1f, 0.2f);

            List<PlayerInstanceSettings> playerSettingsList = GameSettings.Instance.Players;
            // Each player settings entry takes the spawn with the same index, so PlayerSpawns
            // needs at least as many entries as there are players.
            for (int playerNum = 0; playerNum < playerSettingsList.Count; playerNum++)
            {
                {
                    BallsPlayer player = new BallsPlayer();
                    player.ParentScreen = this;
                    player.Screen = this;
                    player.settings = playerSettingsList[playerNum].Settings;
                    player.ControllerIndex = playerSettingsList[playerNum].ControllerIndex;
                    player.CharacterFile = playerSettingsList[playerNum].CharacterFile;
                    player.CharacterId = playerSettingsList[playerNum].CharacterId;
                    player.PlayerNumber = playerNum;
                    player.SpawnPos = LevelSettings.PlayerSpawns[playerNum].Position;
                    Vector2 dir = LevelSettings.PlayerSpawns[playerNum].Direction;
                    // A zero spawn direction means aiming back toward the origin: a spawn at (4,
                    // -3) aims along (-4, 3), which normalizes to (-0.8, 0.6).
                    if (dir == Vector2.Zero)
                    {
                        dir = -LevelSettings.PlayerSpawns[playerNum].Position;
                    }
                    player.currentAimDirn = Vector2.Normalize(dir);
                    player.Position = new Vector3(player.SpawnPos, 0);
                    player.Initialize();

                    // When a level is being resumed, a player recorded as dead is registered but
                    // not activated. A player missing from the saved state starts alive, and so
                    // does every player when nothing is being resumed.
                    bool isAlive = true;
                    InProgressLevelState inProgressLevel = GameSettings.Instance.Status.InProgressLevel;
                    if (inProgressLevel != null)
                    {
                        InProgressPlayerState pState = inProgressLevel.PlayerStates.Find(
                            (InProgressPlayerState ps) =>
                            {
                                return ps.PlayerNumber == player.PlayerNumber;
                            });
                        if (pState != null) { isAlive = pState.PlayerAlive; }
                    }
                    if (isAlive)
                    {
                        player.Activate(this);
                    }
                    else
                    {
                        AddToDefaultComponents(player);
                    }
                }
            }

            LoadingProgress.LogProgress(0.2f, 0.6f);

            // Level objects are registered and initialized, then activated only if their settings
            // ask for it, so the others remain registered but inactive.
            foreach (ComponentSettings settings in LevelSettings.ObjectSettings)
            {
                Component component = settings.CreateComponent(this);
                AddToDefaultComponents(component);
                component.Initialize();
                if (settings.ActivateByDefault)
                {
                    component.Activate(this);
                }
            }
            // Visibility and path finding are optional; when present they are added straight to
            // the active components through AddComponent.
            if (LevelSettings.Visibility != null)
            {
                Visibility = (VisibilityComponent)LevelSettings.Visibility.CreateComponent(this);
                Visibility.Initialize();
                AddComponent(Visibility);
            }
            if (LevelSettings.PathSettings != null)
            {
                PathFinder = (EnemyPath)LevelSettings.PathSettings.CreateComponent(this);
                PathFinder.Initialize();
                AddComponent(PathFinder);
            }

            LoadingProgress.LogProgress(0.6f, 0.65f);

            // Wave enemies are preallocated in every mode except DeathMatch, where no wave lists
            // are built.
            if (GameSettings.Instance.Mode != ThrongGameMode.DeathMatch)
            {
                foreach (KeyValuePair<int, EnemyWave> kvp in LevelSettings.EnemyWaves)
                {
                    int waveId = kvp.Key;
                    EnemyWave wave = kvp.Value;

                    foreach (ComponentCommand cmd in wave.Commands)
                    {
                        cmd.Initialize(this);
                    }

                    // Both per-wave lists exist only when the wave has enemies to add. The loop
                    // below indexes them without a check, which holds because it only runs when
                    // EnemiesToAdd is non-empty.
                    if (wave.EnemiesToAdd.Count > 0)
                    {
                        WaveEnemiesToAdd[waveId] = new List<Enemy>();
                        WaveEntitiesToAdd[waveId] = new List<ThrongEntity>();
                    }

                    int itemIndex = 0;
                    EnemySettings settings = null;
                    foreach (EnemyInstanceSettings setting in wave.EnemiesToAdd)
                    {
                        int count = setting.TotalCount;
                        settings = null;

                        // Generic entries become entities pooled by class name and listed in
                        // WaveEntitiesToAdd; SharedEntity entries become Enemy objects listed in
                        // WaveEnemiesToAdd. Any other type creates nothing and leaves settings
                        // null, so no debris pool is built for it.
                        if (setting.Type == EnemyInstanceType.Generic)
                        {
                            settings = Engine.Instance.Content.LoadFromData<EnemySettings>(setting.EnemySettingsPath);
                            if (!EntityPool.ContainsKey(settings.ClassName))
                            {
                                CacheQueue<ThrongEntity> queue = new CacheQueue<ThrongEntity>();
                                EntityPool[settings.ClassName] = queue;
                            }
                            for (int j = 0; j < count; j++)
                            {
                                // Name is set before each CreateComponent call by joining class
                                // name, wave id, item index and copy index: class Mine in wave 2,
                                // item 0, copy 3 gives Mine203.
                                settings.Name = string.Format("{0}{1}{2}{3}", settings.ClassName, waveId, itemIndex, j);
                                ThrongEntity entity = (ThrongEntity)settings.CreateComponent(this);
                                AddToDefaultComponents(entity);
                                entity.Initialize();
                                WaveEntitiesToAdd[waveId].Add(entity);
                            }
                        }
                        else if (setting.Type == EnemyInstanceType.SharedEntity)
                        {
                            settings = Engine.Instance.Content.LoadFromData<EnemySettings>(setting.EnemySettingsPath);

                            for (int j = 0; j < count; j++)
                            {
                                Enemy enemy = (Enemy)settings.CreateComponent(this);
                                AddToDefaultComponents(enemy);
                                enemy.Initialize();
                                WaveEnemiesToAdd[waveId].Add(enemy);
                            }
                        }
                        // Debris is preallocated once per debris class name, as
                        // DeathDebrisMaxInstances sets with one piece per DeathDebris entry. With
                        // 3 entries and a maximum of 4 instances, 4 sets of 3 pieces are made, so
                        // at most 4 deaths can show debris at once.
                        if (settings != null && settings.DeathDebris.Count > 0 && 
                            !DebrisPool.ContainsKey(settings.DeathDebrisClassName))
                        {
                            DebrisPool[settings.DeathDebrisClassName] = new List<List<Debris>>();
                            for (int k = 0; k < settings.DeathDebrisMaxInstances; k++)
                            {
                                List<Debris> pool = new List<Debris>();
                                foreach(DebrisSettings deathDebris in settings.DeathDebris)
                                {
                                    Debris debris = (Debris)deathDebris.CreateComponent(this);
                                    debris.Initialize();
                                    pool.Add(debris);
                                }
                                DebrisPool[settings.DeathDebrisClassName].Add(pool);
                            }
                        }
                        // itemIndex counts entries within the wave and feeds the generated names.
                        itemIndex++;
                    }
                }
            }

            LoadingProgress.LogProgress(0.65f, 0.7f);

            // explosions
            for (int i = 0; i < 7; i++)
            {
                // Seven normal and three red explosion sprites are preallocated;
                // SpawnExplodeSprite returns null once the queue for a colour is empty.
                ExplodeSprite sprite = new ExplodeSprite(false);
                sprite.Screen = this;
                sprite.Initialize();
                ExplosionPool.Insert(sprite);
            }
            for (int i = 0; i < 3; i++)
            {
                ExplodeSprite sprite = new ExplodeSprite(true);
                sprite.Screen = this;
                sprite.Initialize();
                ExplosionRedPool.Insert(sprite);
            }

            LoadingProgress.LogProgress(0.7f, 0.75f);

            // bullets
            {
                // Creates the queues for bullet types 0, 1 and 2 before filling them, so each
                // settings entry finds its queue by type.
                for (int i = 0; i <= 2; i++)
                {
                    CacheQueue<EnemyBullet> queue = new CacheQueue<EnemyBullet>();
                    EnemyBulletPool.Add(queue);
                }
                foreach (EnemyBulletSettings settings in LevelSettings.EnemyBullets)
                {
                    CacheQueue<EnemyBullet> queue = EnemyBulletPool[(int)settings.BulletType];
                    // Each bullet settings entry adds MaxActive bullets, and several entries of
                    // one type add to the same queue.
                    for (int i = 0; i < settings.MaxActive; i++)
                    {
                        EnemyBullet enemyBullet = (EnemyBullet)settings.CreateComponent(this);
                        enemyBullet.Initialize();
                        queue.Insert(enemyBullet);
                    }
                }
            }

            // pickups
            {
                // An inline pickup list wins; otherwise the list is loaded from PickupListFile.
                // Pickups must be non-null after this for the loop below.
                if (LevelSettings.Pickups == null || LevelSettings.Pickups.Count == 0)
                {
                    if (!string.IsNullOrEmpty(LevelSettings.PickupListFile))
                    {
                        LevelSettings.Pickups = Engine.Instance.Content.LoadFromData<List<PickupSettings>>(LevelSettings.PickupListFile);
                    }
                }
                foreach (PickupSettings settings in LevelSettings.Pickups)
                {
                    Cache<Pickup> cache = new Cache<Pickup>();
                    // Each pickup type gets a fresh cache, so a later entry of the same type
                    // replaces the earlier cache. Unlike bullets and particles, pickups are also
                    // registered as default components.
                    PickupsPool[(int)settings.PickupType] = cache;
                    for (int i = 0; i < settings.MaxAtOnce; i++)
                    {
                        Pickup pickup = (Pickup)settings.CreateComponent(this);
                        AddToDefaultComponents(pickup);
                        pickup.Initialize();
                        cache.Insert(pickup);
                    }
                }
            }

            LoadingProgress.LogProgress(0.75f, 0.98f);

            // particles
            foreach (ParticlesInLevelSettings settings in LevelSettings.Particles)
            {
                // MaxAtOnce particle systems are created per type, which caps how many of that
                // type can play at once.
                var pool = new CacheQueue<LevelParticles>();
                ParticlePool[(int)settings.ParticleType] = pool;
                for (int i = 0; i < settings.MaxAtOnce; i++)
                {
                    var particle = (LevelParticles)settings.CreateComponent(this);
                    particle.Initialize();
                    pool.Insert(particle);
                }
            }
        }

        /// <summary>
        /// Handles controller disconnects by opening the pause screen, but only when the level or
        /// its HUD is on top and the playing screen allows pausing. Any exception from the screen
        /// lookups is swallowed, so the input event never fails.
        /// </summary>
        private void OnPadDisconnected(int padId)
        {
            try
            {
                var topScreen = Engine.Instance.GameScreens.PeekState();
                if (topScreen is LevelScreen || topScreen is HudSquareOne)
                {
                    if (Engine.Instance.GameScreens.GetScreen<PlayingScreen>().CanPauseInCurrentState)
                    {
                        Engine.Instance.GameScreens.GetScreen<PauseScreen>().Activate();                        
                    }
                }
            }
            catch {
                // ignore
            }
        }

        /// <summary>
        /// Creates bloomSettings from preset 0 on first use, then advances any running lerp.
        /// bloomLerpAmt grows by bloomLerpSpeed times TimeDelta, so a speed of 0.5 finishes once
        /// TimeDelta has summed to 2. Reaching 1 snaps exactly to the target preset and ends the
        /// lerp.
        /// </summary>
        private void UpdateBloom()
        {
            if (bloomSettings == null)
            {
                bloomSettings = new BloomSettings();
                bloomSettings.SetFrom(BloomSettings.PresetSettings[0]);
            }
            if (bloomLerping)
            {
                bloomLerpAmt += bloomLerpSpeed * Engine.Instance.TimeDelta;
                if (bloomLerpAmt >= 1f)
                {
                    bloomLerping = false;
                    bloomSettings.SetFrom(BloomSettings.PresetSettings[bloomSettingIdTarget]);
                }
                else
                {
                    bloomSettings.SetLerping(bloomSettingSource, BloomSettings.PresetSettings[bloomSettingIdTarget], bloomLerpAmt);
                }
            }
        }

        /// <summary>
        /// Starts a blend toward a preset from the current bloom values, even in the middle of a
        /// lerp. It is ignored until bloomSettings exists.
        /// </summary>
        public void BloomLerpTo(int settingId, float speed)
        {
            if (bloomSettings == null) { return; }
            bloomLerpSpeed = speed;
            bloomSettingIdTarget = settingId;
            bloomLerping = true;
            bloomLerpAmt = 0f;
            bloomSettingSource.SetFrom(bloomSettings);
        }

        /// <summary>
        /// Squared distance from pos to the nearest player's physics body, or float.MaxValue when
        /// Players is empty. Squared values avoid a square root per player.
        /// </summary>
        public float GetClosestPlayerDistanceSqr(Vector2 pos)
        {
            float closestPlayerDist = float.MaxValue;
            foreach (Player player in this.Players)
            {
                Vector2 dvec = player.bodyBody.position - pos;
                float dist = dvec.LengthSquared();
                if (dist < closestPlayerDist)
                {
                    closestPlayerDist = dist;
                }
            }
            return closestPlayerDist;
        }

        /// <summary>
        /// Nearest player by 3D Position rather than by body position, or null when Players is
        /// empty. On a tie the earlier player is kept.
        /// </summary>
        public Player GetClosestPlayer(Vector3 pos)
        {
            float closestPlayerDist = float.MaxValue;
            Player closestPlayer = null;
            foreach (Player player in this.Players)
            {
                Vector3 dvec = player.Position - pos;
                float dist = dvec.LengthSquared();
                if (dist < closestPlayerDist)
                {
                    closestPlayer = player;
                    closestPlayerDist = dist;
                }
            }
            return closestPlayer;
        }

        public void AddParticleDistorter(ComponentParticleEmitter distortEmitter)
        {
        }

        private bool IsWarpDistorterAvail(WarpSpriteDistorter w)
        {
            return !w.IsActive;
        }

        public WarpSpriteDistorter ActivateWarpDistortion(Vector3 worldPos, Vector2 targetScale, float life, bool spiral)
        {
            return null;
        }

        public void RemoveLevel()
        {
            RemoveLevel(true);
        }
        /// <summary>
        /// Does nothing while CanEndLevel is false. Otherwise it stops audio, pops the challenge
        /// and tutorial states, removes the level's companion screens and drops the physics
        /// simulator.
        /// </summary>
        public void RemoveLevel(bool unloadContent)
        {
            if (!this.CanEndLevel) { return; }
            
            Input.PadDisconnected -= this.OnPadDisconnected;

            // Stop any in-progress sounds.
            Engine.Instance.Audio.Stop(AudioStopOptions.Immediate, false);

            Engine.Instance.GameScreens.PopState("challengeComplete");
            Engine.Instance.GameScreens.PopState("Tute1");
            Engine.Instance.GameScreens.PopState("Tute2");
            Engine.Instance.GameScreens.PopState("Tute3");
            Engine.Instance.GameScreens.PopState("Tute4");
            Engine.Instance.GameScreens.PopState("Tute5");

            Engine.Instance.GameScreens.Remove("hud");
            Engine.Instance.GameScreens.Remove("diag");
            Engine.Instance.GameScreens.Remove("editVerts");
            Engine.Instance.GameScreens.Remove("PlayingScreen");
            Engine.Instance.GameScreens.Remove("Pause");
            Engine.Instance.GameScreens.Remove("GameOver");
            Engine.Instance.GameScreens.Remove("EndLevel");
            Engine.Instance.GameScreens.Remove("EndRound");

            PhysicsSim2D = null;

            // unloaded makes Draw return immediately from now on.
            unloaded = true;
            // With unloadContent the content is disposed and the static tracker cleared, so the
            // next Initialize makes a new one. Without it, the tracker stays in
            // CurrentLevelContent for the next level to reuse.
            if (unloadContent)
            {
                this.Content.Unload();
                this.Content.Dispose();
                Content = null;
                CurrentLevelContent = null;
            }

            // we should not have to do this explicitly
            Engine.Instance.Content.DisposeUntrackedAssets();

            Engine.Instance.GarbageCollectCounter = 2;
        }

        /// <summary>
        /// When the level deactivates, every screen listed in MessageScreens is removed by name.
        /// </summary>
        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            foreach (MessageScreen ms in MessageScreens)
            {
                Engine.Instance.GameScreens.Remove(ms.Name);
            }
        }

        public Enemy SpawnEnemy(Vector3 position, bool recycleIfEmpty)
        {
            return this.SpawnEnemy(position, Vector3.Zero, recycleIfEmpty);
        }

        /// <summary>
        /// Returns null when the Campaign cap is reached: with a cap of 10 and 10 already spawned
        /// this wave, no more come from the pool. Otherwise it takes a pooled enemy and activates
        /// it, and only this path counts toward the cap.
        /// </summary>
        public Enemy SpawnEnemy(Vector3 position, Vector3 velocity, bool recycleIfEmpty)
        {
            if (GameSettings.Instance.Mode == ThrongGameMode.Campaign &&
                this.EnemiesSpawnedInWaveMax > 0 &&
                this.EnemiesSpawnedInWave >= this.EnemiesSpawnedInWaveMax)
            {
                return null;
            }
            if (this.EnemyPool.Count > 0)
            {
                Enemy enemy = this.EnemyPool.Fetch();
                enemy.Position = position;
                enemy.bodyBody.LinearVelocity = new Vector2(velocity.X, velocity.Y);
                enemy.Activate(this);
                this.EnemiesSpawnedInWave++;
                return enemy;
            }
            else if (recycleIfEmpty)
            {
                // With an empty pool, the EnemyBall farthest from every player (largest
                // MinDistToPlayer above zero) is moved to the spawn point instead. It stays active
                // and is not counted. Its dynamics are reset so it keeps no old momentum, and both
                // the entity position and the body position are set.
                float dist = 0;
                EnemyBall eToMove = null;
                foreach (Enemy e in Enemies)
                {
                    EnemyBall eBall = e as EnemyBall;
                    if (eBall != null && eBall.MinDistToPlayer > dist)
                    {
                        dist = eBall.MinDistToPlayer;
                        eToMove = eBall;
                    }
                }
                if (eToMove != null)
                {
                    eToMove.bodyBody.ResetDynamics();
                    eToMove.Position = position;
                    eToMove.bodyBody.Position = new Vector2(position.X, position.Y);
                    eToMove.bodyBody.LinearVelocity = new Vector2(velocity.X, velocity.Y);
                    return eToMove;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the type has no cache or every pickup of that type is already out.
        /// </summary>
        public Pickup SpawnPickup(PickupType type, Vector3 position)
        {
            Cache<Pickup> pool;
            if (this.PickupsPool.TryGetValue((int)type, out pool))
            {
                if (pool.Count > 0)
                {
                    Pickup pickup = pool.Fetch();
                    pickup.Position = position;
                    pickup.Activate(this);
                    return pickup;
                }
                else { return null; }
            }
            else { return null; }
        }

        /// <summary>
        /// Indexes EnemyBulletPool directly, so bulletType must be 0 to 2. Returns null when all
        /// bullets of that type are in flight; otherwise Fire places and launches the bullet.
        /// </summary>
        public EnemyBullet SpawnEnemyBullet(EnemyBulletType bulletType, Vector2 pos,
            Vector2 impulse, ThrongEntity spawner)
        {
            CacheQueue<EnemyBullet> pool = this.EnemyBulletPool[(int)bulletType];
            if (pool.Count > 0)
            {
                EnemyBullet b = pool.Fetch();
                b.Fire(ref pos, ref impulse, spawner);
                return b;
            }
            else { return null; }
        }

        /// <summary>
        /// Takes a pooled particle system, places and activates it, and adds initVel to the emitted
        /// particles with a fixed z of 0.5.
        /// </summary>
        public LevelParticles SpawnParticles(ParticleType type, Vector3 pos, Vector2 initVel, float burstTime)
        {
            CacheQueue<LevelParticles> pool;
            if (this.ParticlePool.TryGetValue((int)type, out pool))
            {
                if (pool.Count > 0)
                {
                    LevelParticles p = pool.Fetch();
                    p.Position = pos;
                    p.Activate(this);
                    p.emitter.AdditionalVelocity = new Vector3(initVel, 0.5f);
                    // A positive burstTime schedules deactivation after the burst, the system's
                    // particle duration and 0.1 more, so the last particles can finish: a burst of
                    // 0.5 with a duration of 2 gives 2.6. Otherwise the system stays active.
                    if (burstTime > 0)
                    {
                        p.EmitBurstTime = burstTime;
                        p.Deactivate(burstTime + p.system.Settings.Duration + 0.1f);
                    }
                    return p;
                }
                else { return null; }
            }
            else { return null; }
        }

        /// <summary>
        /// Does nothing for a null or empty type, for an unknown type, or when every set of that
        /// type is active.
        /// </summary>
        public void SpawnDebris(string debrisType, Vector2 pos, float linearSpeed, float angularSpeedMax)
        {
            List<List<Debris>> pools;
            if (!string.IsNullOrEmpty(debrisType) && DebrisPool.TryGetValue(debrisType, out pools))
            {
                List<Debris> firstInactive = null;
                foreach (List<Debris> d in pools)
                {
                    // The first piece stands in for its whole set, since a set is always activated
                    // together.
                    if (!d[0].IsActivated)
                    {
                        firstInactive = d;
                        break;
                    }
                }
                if (firstInactive != null)
                {
                    // Pieces are spread evenly around a random starting angle, and each is
                    // jittered by up to an eighth of pi either way. For example, 4 pieces with an
                    // offset of 0 head near 0, 90, 180 and 270 degrees, each within 22.5 degrees.
                    // Spin is random between 0 and angularSpeedMax.
                    float angleOffset = (float)(Rand.NextDouble() * Math.PI * 2);
                    for (int i = 0; i < firstInactive.Count; i++)
                    {
                        double angle = angleOffset + ((Math.PI * 2) * i / firstInactive.Count 
                            + (Rand.NextDouble() * Math.PI / 4 - Math.PI / 8));
                        Debris debris = firstInactive[i];
                        debris.Physics.Body.Position = pos;
                        debris.Physics.Body.LinearVelocity = new Vector2(
                            (float)Math.Cos(angle) * linearSpeed,
                            (float)Math.Sin(angle) * linearSpeed);
                        debris.Physics.Body.AngularVelocity = angularSpeedMax * (float)Rand.NextDouble();
                        debris.Position = new Vector3(pos, 0);
                        debris.Activate(this);
                    }
                }
            }
        }

        public ExplodeSprite SpawnExplodeSprite(Vector3 pos, bool isRed)
        {
            CacheQueue<ExplodeSprite> pool = isRed ? this.ExplosionRedPool : this.ExplosionPool;
            if (pool.Count > 0)
            {
                ExplodeSprite s = pool.Fetch();
                s.Position = pos;
                s.Activate(this);
                return s;
            }
            else { return null; }
        }

        /// <summary>
        /// Damages every live entity with physics, except pickups, that lies within blastRadius of
        /// position, and returns how many entities other than the owning player were hit.
        /// </summary>
        public int DoExplosion(ThrongEntity sourceEntity, int weaponId, Vector2 position,
            float blastRadius, float maxDamage, string explodeSound, bool doAnim, bool isRed)
        {
            Engine.Instance.Camera.DoShake(1f, 0.6f);
            if (doAnim)
            {
                this.SpawnExplodeSprite(new Vector3(position, 0.1f), isRed);
            }
            if (!string.IsNullOrEmpty(explodeSound))
            {
                Engine.Instance.Audio.Play(explodeSound);
            }
            int numSmalls = 0;
            int aiHits = 0;

            float maxDist2 = blastRadius * blastRadius;

            Player sourcePlayer = sourceEntity as Player;
            // Iterates over a copy so that components can be added or removed while damage is
            // handled.
            foreach (var c in this.Components.ToArray())
            {
                ThrongEntity e = c as ThrongEntity;
                if (e != null && e.PhysicsObject != null && !(e is Pickup))
                {
                    Body body = e.PhysicsObject.Elements[0].Body;
                    Vector2 dvec = body.position - position;
                    // Distance is measured from the entity's edge rather than its centre and
                    // clamped to at least 0.5. With blastRadius 4, a body 3 away and
                    // RadiusForDamage 1, dist2 is 9 - 1 = 8 and the multiplier is (4 - 2.83) / 4,
                    // about 0.29, so a maxDamage of 100 deals about 29.
                    float dist2 = Math.Max(0.5f, dvec.LengthSquared() - e.RadiusForDamage * e.RadiusForDamage);
                    if (dist2 < maxDist2)
                    {
                        float distMultiplier = Math.Min((blastRadius - (float)Math.Sqrt(dist2)) / blastRadius, 1f);
                        if (e.IsAlive)
                        {
                            float ownerMult = 1f;
                            // Outside DeathMatch the owner takes half damage and other players
                            // take none. With no player as source, the source entity itself is
                            // spared. In DeathMatch the owner and the other players take full
                            // damage.
                            if (e == sourcePlayer && GameSettings.Instance.Mode != ThrongGameMode.DeathMatch)
                            {
                                ownerMult = 0.5f;
                            }
                            else if ((sourcePlayer == null && e == sourceEntity) ||
                                (sourcePlayer != null && e is Player && GameSettings.Instance.Mode != ThrongGameMode.DeathMatch)) { continue; }
                            Player otherPlayer = e as Player;
                            if (otherPlayer != null)
                            {
                                // A player is shielded when terrain lies between the blast and
                                // them, ignoring hits within 0.2 squared distance of the blast
                                // centre.
                                Vector2 playerPos = otherPlayer.bodyBody.position;

                                if (this.RayTerrainCollisionCount(ref position, ref playerPos, 0.2f) > 0)
                                {
                                    continue;
                                }
                            }
                            // owner takes reduced damage, and it's a self kill if he dies

                            float damage = Math.Min(e.HitPoints,
                                (maxDamage * distMultiplier * ownerMult));
                            // The owner's damage is tracked separately as self damage, with self
                            // hits and self kills counted per weapon; a self kill in DeathMatch
                            // passes -1 to the kill count.
                            if (sourcePlayer != null && otherPlayer == sourcePlayer)
                            {
                                // A blast can never take its owner below 20 hit points. For
                                // example, with 30 HP and 25 damage, the remainder is -15, so the
                                // damage is cut to 10; an owner already below 20 takes none.
                                float remainingHp = (e.HitPoints - damage) - 20;
                                if (remainingHp < 0)
                                {
                                    damage = Math.Max(0, damage + remainingHp);
                                }
                                sourcePlayer.Stats.SelfDamage += damage;
                                if (sourcePlayer.DoDamage(damage, sourcePlayer))
                                {
                                    sourcePlayer.Stats.AllWeapons.SelfKills++;
                                    sourcePlayer.Stats.Weapons[weaponId].SelfKills++;
                                    if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
                                    {
                                        Hud.RegisterDeathMatchKills(sourcePlayer, -1);
                                    }
                                }
                                else
                                {
                                    sourcePlayer.Stats.AllWeapons.SelfHits++;
                                    sourcePlayer.Stats.Weapons[weaponId].SelfHits++;
                                }
                            }
                            else
                            {
                                // Every other hit entity counts toward the result. Kills are
                                // credited only when a player caused the blast: minor kills for
                                // EnemyBall, major kills for ships and players.
                                aiHits++;
                                Vector2 entPos = e.PhysicsObject.Elements[0].Body.position;
                                if (e.DoDamage(damage, sourcePlayer) && sourcePlayer != null)
                                {
                                    if (e is EnemyBall)
                                    {
                                        sourcePlayer.RegisterKillMinor(weaponId, entPos, damage);
                                        numSmalls++;
                                    }
                                    else if ((e is EnemyShip) || (e is Player))
                                    {
                                        sourcePlayer.RegisterKillMajor(weaponId, entPos, damage);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // More than four small kills in one blast play the multi-splat sound.
            if (numSmalls > 4)
            {
                Engine.Instance.Audio.Play("ball_multi_splat");
            }
            return aiHits;
        }

        /// <summary>
        /// True when the segment from v1 to v2 meets any platform geometry. Within a group, the
        /// search stops once any intersection has been collected.
        /// </summary>
        public bool RayTerrainCollide(ref Vector2 v1, ref Vector2 v2)
        {
            this.intersects.Clear();
            foreach (PlatformGroup group in this.Platforms)
            {
                foreach (Geom geom in group.Geoms)
                {
                    CollisionHelper.LineSegmentGeomIntersect(ref v1, ref v2, geom, false, ref intersects);
                    if (intersects.Count > 0) { break; }
                }
            }
            return intersects.Count > 0;
        }

        /// <summary>
        /// Same search, but returns the number of intersection points collected instead of a flag.
        /// </summary>
        public int RayTerrainCollisionCount(ref Vector2 v1, ref Vector2 v2)
        {
            this.intersects.Clear();
            foreach (PlatformGroup group in this.Platforms)
            {
                foreach (Geom geom in group.Geoms)
                {
                    CollisionHelper.LineSegmentGeomIntersect(ref v1, ref v2, geom, false, ref intersects);
                    if (intersects.Count > 0) { break; }
                }
            }
            return intersects.Count;
        }

        /// <summary>
        /// Drops intersections within the square root of minDistSqrToV1 of v1, so geometry touching
        /// the start point does not count; for 0.2 that radius is about 0.45. Iterating backward
        /// keeps RemoveAt from skipping entries.
        /// </summary>
        public int RayTerrainCollisionCount(ref Vector2 v1, ref Vector2 v2, float minDistSqrToV1)
        {
            this.intersects.Clear();
            foreach (PlatformGroup group in this.Platforms)
            {
                foreach (Geom geom in group.Geoms)
                {
                    CollisionHelper.LineSegmentGeomIntersect(ref v1, ref v2, geom, false, ref intersects);
                    if (intersects.Count > 0) { break; }
                }
            }
            for (int i = intersects.Count - 1; i >= 0; i--)
            {
                Vector2 dvec = intersects[i] - v1;
                if (dvec.LengthSquared() < minDistSqrToV1)
                {
                    intersects.RemoveAt(i);
                }
            }
            return intersects.Count;
        }

        public string GetCurrentPlayerName()
        {
            return ProfileEditScreen.GetPlayerName();
        }

        public bool SetHighscore(bool silent, bool showHighScoreScreen)
        {
            return SetHighscore(silent, showHighScoreScreen, null);
        }
        /// <summary>
        /// Returns true only when the score was submitted at once in silent mode. It returns false
        /// in trial mode, when no player has a non-zero score, when the Guide is already showing,
        /// and on any exception. It also returns false after opening name entry, where
        /// HighscoreNameEntered completes the submission later.
        /// </summary>
        public bool SetHighscore(bool silent, bool showHighScoreScreen, Action onSetScoreComplete)
        {
            if (Arands.Core.Engine.Instance.IsTrialMode)
            {
                return false;
            }
            this.showHighScores = showHighScoreScreen;
            this.onSetScoreComplete = onSetScoreComplete;
            this.highscorePlayer = this.GetPlayerWithBestScore();
            if (highscorePlayer == null || highscorePlayer.Stats.GetTotalScore() == 0)
            {
                return false;
            }
            try
            {
                if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                {
                    // Silent mode submits under the current profile name straight away and then
                    // runs the completion callback.
                    if (silent)
                    {
                        this.highscorePlayer = this.GetPlayerWithBestScore();
                        Engine.Instance.GameScreens.GetScreen<HighscoreScreen>().SetNewScore(this.GetCurrentPlayerName(),
                            GameSettings.Instance.CurrentLevelId,
                            GameSettings.Instance.Players.Count,
                            this.highscorePlayer.Stats.MaxCoopRound,
                            this.highscorePlayer.Stats.GetTotalScore());
                        HighscoreComponent.Global.Update(new GameTime());
                        if (this.onSetScoreComplete != null)
                        {
                            this.onSetScoreComplete();
                        }
                        return true;
                    }
                    else
                    {
                        this.highscorePlayer = this.GetPlayerWithBestScore();
                        // The keyboard prompt is asynchronous; its result arrives in
                        // HighscoreNameEntered, which uses the fields stored above.
                        Microsoft.Xna.Framework.GamerServices.Guide.BeginShowKeyboardInput(
                            PlayerIndex.One, Engine.Instance.Resources.GetString("HighScoresName"),
                            Engine.Instance.Resources.GetString("HighScoresEnterNamePrompt"),
                            this.GetCurrentPlayerName(), this.HighscoreNameEntered, null);
                        ConnectionStatus.RefreshStatus();
                        return false;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Chooses from living and dead players combined, without duplicates, preferring the
        /// highest MaxCoopRound and then the higher total score: round 6 with 200 beats round 5
        /// with 1000. On a full tie the player found first is kept, and living players come before
        /// dead ones.
        /// </summary>
        private Player GetPlayerWithBestScore()
        {
            List<Player> players = new List<Player>(this.Players);
            foreach(Player deadPlayer in this.DeadPlayers)
            {
                if (!players.Contains(deadPlayer)) { players.Add(deadPlayer); }
            }

            Player bestPlayer = null;
            foreach(Player player in players)
            {
                if (bestPlayer == null || bestPlayer.Stats.MaxCoopRound < player.Stats.MaxCoopRound ||
                    (bestPlayer.Stats.MaxCoopRound == player.Stats.MaxCoopRound &&
                    bestPlayer.Stats.GetTotalScore() <  player.Stats.GetTotalScore()))
                {
                    bestPlayer = player;
                }
            }

            return bestPlayer;
        }

        /// <summary>
        /// An empty or cancelled name submits nothing, but the completion callback still runs. In
        /// single player, the entered name also becomes the default profile's name before the
        /// status is saved.
        /// </summary>
        private void HighscoreNameEntered(IAsyncResult ar)
        {
            string name = Microsoft.Xna.Framework.GamerServices.Guide.EndShowKeyboardInput(ar);
            if (!string.IsNullOrEmpty(name))
            {
                if (GameSettings.Instance.Players.Count == 1)
                {
                    GameSettings.Instance.Status.GetDefaultProfile().Name = name;
                }
                Engine.Instance.GameScreens.GetScreen<HighscoreScreen>().SetNewScore(name,
                    GameSettings.Instance.CurrentLevelId,
                    GameSettings.Instance.Players.Count,
                    this.highscorePlayer.Stats.MaxCoopRound,
                    this.highscorePlayer.Stats.GetTotalScore());
                HighscoreComponent.Global.Update(new GameTime());
                if (this.showHighScores)
                {
                    Engine.Instance.GameScreens.GetScreen<HighscoreScreen>().Activate();
                }
                MainMenuScreen.SaveStatus();
            }
            if (this.onSetScoreComplete != null)
            {
                this.onSetScoreComplete();
            }
        }

        /// <summary>
        /// Computes this frame's view data before the base update, so components see current
        /// bounds, and drops expired visible points afterwards.
        /// </summary>
        public override void Update()
        {
            // Round-robin AI: one enemy per frame becomes currentEnemyForAI. With 3 enemies the
            // picks go 0, 1, 2, 0, and if the list has shrunk below the counter, it restarts at 0.
            if (this.Enemies.Count > 0)
            {
                this.enemyAICounter++;
                if (this.enemyAICounter >= this.Enemies.Count)
                {
                    this.enemyAICounter = 0;
                }
                Enemy.currentEnemyForAI = this.Enemies[this.enemyAICounter];
            }

            Vector3 camPos = Engine.Instance.Camera.Position;
            // Half extents of the camera view at depth zero. sizeX is the half extent along Y, and
            // sizeY, scaled by the aspect ratio, is the half extent along X. Camera Z of 10 with a
            // 90 degree field of view gives 10, and about 17.8 at an aspect of 16:9, so ScreenMin
            // is the camera position minus (17.8, 10).
            float sizeX = camPos.Z * (float)Math.Tan(Engine.Instance.Camera.FieldOfView * 0.5f);
            float sizeY = sizeX * Engine.Instance.Camera.AspectRatio;
            this.ScreenMin.X = camPos.X - sizeY;
            this.ScreenMin.Y = camPos.Y - sizeX;
            this.ScreenMax.X = camPos.X + sizeY;
            this.ScreenMax.Y = camPos.Y + sizeX;

            // The cull border is at least half the camera height, so culling widens as the camera
            // pulls back: a Z of 10 gives a border of at least 5.
            float border = Math.Max(this.LevelSettings.CullBorder, camPos.Z * 0.5f);
            this.CullMin.X = this.ScreenMin.X - border;
            this.CullMin.Y = this.ScreenMin.Y - border;
            this.CullMax.X = this.ScreenMax.X + border;
            this.CullMax.Y = this.ScreenMax.Y + border;

            foreach (var distorter in this.spriteDistorters)
            {
                distorter.Update();
            }

            if (this.particleDistorters.Count > 0)
            {
                foreach (var d in this.particleDistorters)
                {
                    d.Update();
                }
                // Iterating backward lets RemoveAt drop deactivated emitters without skipping any.
                for (int i = this.particleDistorters.Count - 1; i >= 0; i--)
                {
                    if (!this.particleDistorters[i].IsActivated)
                    {
                        this.particleDistorters.RemoveAt(i);
                    }
                }
            }

            base.Update();
            
            // Points whose RemoveTime has passed are dropped. Points tracking a body have a
            // RemoveTime of double.MaxValue, so they never expire here.
            if (this.VisiblePoints.Count > 0)
            {
                for (int i = this.VisiblePoints.Count - 1; i >= 0; i--)
                {
                    if (this.VisiblePoints[i].RemoveTime <= this.TotalTimeInLevel)
                    {
                        this.VisiblePoints.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is drawn after RemoveLevel. The first frame only warms up the render batches and
        /// draws nothing; normal drawing starts on the second frame.
        /// </summary>
        public override void Draw()
        {	
			if (unloaded) { return; }		
			
			if (isFirstRender)
            {
                isFirstRender = false;
                foreach (var rb in this.RenderBatches)
                {
                    if (rb != null) { rb.WarmUp(); }
                }
            }
            else
            {
                base.Draw();
            }
        }

        private void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
        {
            SpriteBatch spriteBatch = Engine.Instance.SpriteBatch;
            Engine.Instance.SpriteBatch.Begin(SpriteSortMode.Immediate,
                BlendState.Opaque, null, null, null, null);
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
        }

        public void SaveSettingsXml<T>(string fileName, T sourceObject)
        {
        }

        /// <summary>
        /// Picks a respawn point and stamps it with the current level time; at least one spawn must
        /// exist. Scanning from a random start, it takes the first spawn that is more than 5 from
        /// every player and unused for more than 3 time units. With 4 spawns and a start of 2, the
        /// order is 2, 3, 0, 1.
        /// </summary>
        public int GetBestRespawnId()
        {
            for (int spawnId = 0; spawnId < this.LevelSettings.PlayerSpawns.Count; spawnId++)
            {
                this.LevelSettings.PlayerSpawns[spawnId].ClosestPlayerDist =
                    (float)Math.Sqrt(this.GetClosestPlayerDistanceSqr(this.LevelSettings.PlayerSpawns[spawnId].Position));
            }

            int randomOffset = this.Rand.Next(this.LevelSettings.PlayerSpawns.Count);
            int spawnIdChoice = -1;

            for (int j = 0; j < this.LevelSettings.PlayerSpawns.Count; j++)
            {
                int spawnId = (randomOffset + j) % this.LevelSettings.PlayerSpawns.Count;
                if (this.LevelSettings.PlayerSpawns[spawnId].ClosestPlayerDist > 5 &&
                    (this.TotalTimeInLevel - this.LevelSettings.PlayerSpawns[spawnId].LastRespawnTime) > 3)
                {
                    spawnIdChoice = spawnId;
                    break;
                }
            }
            if (spawnIdChoice == -1)
            {
                // if there are no spawns that are at least 5 units from a player, then just find
                // to the farthest one that hasn't been used in a while.
                float dist = 0;
                for (int i = 0; i < this.LevelSettings.PlayerSpawns.Count; i++)
                {
                    if (this.LevelSettings.PlayerSpawns[i].ClosestPlayerDist > dist &&
                        (this.TotalTimeInLevel - this.LevelSettings.PlayerSpawns[i].LastRespawnTime) > 1)
                    {
                        dist = this.LevelSettings.PlayerSpawns[i].ClosestPlayerDist;
                        spawnIdChoice = i;
                    }
                }
            }
            // If every spawn was used within the last time unit, the random starting spawn is used
            // regardless.
            if (spawnIdChoice == -1)
            {
                spawnIdChoice = randomOffset;
            }

            this.LevelSettings.PlayerSpawns[spawnIdChoice].LastRespawnTime = this.TotalTimeInLevel;
            return spawnIdChoice;
        }

        /// <summary>
        /// A point for the visibility logic that either follows a physics body or stays fixed until
        /// an expiry time. Because it is a struct, SetPosition changes only the copy it is called
        /// on, so an element of VisiblePoints must be read out, changed and written back.
        /// </summary>
        public struct VisiblePoint
        {
            public double RemoveTime;
            public Body TrackBody;
            private Vector2 position;
            public Vector2 Position
            {
                get
                {
                    if (this.TrackBody != null) { return this.TrackBody.Position; }
                    else { return this.position; }
                }
            }
            /// <summary>
            /// Body-tracking points never expire by time.
            /// </summary>
            public VisiblePoint(Body trackBody)
            {
                this.TrackBody = trackBody;
                this.RemoveTime = double.MaxValue;
                this.position = Vector2.Zero;
            }
            public VisiblePoint(Vector2 pos, double removeTime)
            {
                this.position = pos;
                this.RemoveTime = removeTime;
                this.TrackBody = null;
            }
            public void SetPosition(Vector2 pos)
            {
                this.position = pos;
            }
        }

        /// <summary>
        /// A warp sprite with a lifetime, placed in screen space. Update calls UpdateState, which
        /// must be set; ScaleInOut and WinkInRotateWinkOut are ready-made behaviours for it.
        /// </summary>
        public class WarpSpriteDistorter
        {
            public LevelScreen Screen;
            public Color Color = Color.White;
            public Vector3 WorldPos;
            public Vector2 ScreenPos;
            public Vector2 TargetScale;
            public Vector2 Scale;
            public Vector2 Offset;
            public bool IsActive;
            public Texture2D Texture;
            public float Life;
            public float LifeLeft;
            public float Rotation;

            public Action<WarpSpriteDistorter> UpdateState;

            public WarpSpriteDistorter(LevelScreen ls)
            {
                this.Screen = ls;
            }
            public void Update()
            {
                if (!this.IsActive) { return; }

                // A Life of zero or less means the distorter never runs out. Otherwise it
                // deactivates when LifeLeft reaches zero, but UpdateState still runs in that
                // frame.
                if (this.Life > 0)
                {
                    this.LifeLeft -= Engine.Instance.TimeDelta;
                    if (this.LifeLeft <= 0)
                    {
                        this.LifeLeft = 0;
                        this.IsActive = false;
                    }
                }
                this.UpdateState(this);
            }
            /// <summary>
            /// Scale rises from zero to TargetScale at mid-life and falls back to zero. With Life
            /// 2, a LifeLeft of 1.5 gives f = 0.5, and a LifeLeft of 0.5 gives 1.5, which folds to
            /// 0.5. The screen position is re-projected each frame so the sprite follows the
            /// camera.
            /// </summary>
            public static void ScaleInOut(WarpSpriteDistorter wsd)
            {
                float f = 2 * (1 - wsd.LifeLeft / wsd.Life);
                if (f > 1) { f = 2 - f; }
                wsd.Scale = Vector2.Lerp(Vector2.Zero, wsd.TargetScale, f);
                wsd.ScreenPos = Engine.Instance.Camera.Project(wsd.WorldPos, Matrix.Identity).AsVec2();
            }

            /// <summary>
            /// Scale ramps up over the first unit of life, down over the last unit, and is full in
            /// between. Rotation is LifeLeft times 6 radians, so the spin winds down to zero. With
            /// Life 3, an elapsed time of 0.5 gives 0.5 and a LifeLeft of 0.25 gives 0.25. When
            /// Life is under 2, the ramp-up case is checked first.
            /// </summary>
            public static void WinkInRotateWinkOut(WarpSpriteDistorter wsd)
            {
                float scaleMult;
                if (wsd.Life - wsd.LifeLeft <= 1) { scaleMult = wsd.Life - wsd.LifeLeft; }
                else if (wsd.LifeLeft <= 1) { scaleMult = wsd.LifeLeft; }
                else { scaleMult = 1; }
                wsd.Scale = Vector2.Lerp(Vector2.Zero, wsd.TargetScale, scaleMult);
                wsd.Rotation = wsd.LifeLeft * 6;
                wsd.ScreenPos = Engine.Instance.Camera.Project(wsd.WorldPos, Matrix.Identity).AsVec2();
            }

            /// <summary>
            /// Pinch strength grows with the horizontal scale, negated and multiplied by 10.
            /// </summary>
            public void ApplyToGrid(GridVertexPositionColorTexture grid)
            {
                grid.ApplyPinch(this.ScreenPos, this.Scale.X * -10f);
            }
            public void Draw()
            {
                // Scales the sprite by ScreenDepthMin divided by the camera's Z, so pulling the
                // camera back shrinks it: 20 over 40 halves it.
                float scMult = this.Screen.LevelSettings.ScreenDepthMin / Engine.Instance.Camera.Position.Z;
                Engine.Instance.SpriteBatch.Draw(this.Texture, this.ScreenPos, null, this.Color,
                    this.Rotation, this.Offset, this.Scale * scMult, SpriteEffects.None, 0f);
            }
        }
    }
}
