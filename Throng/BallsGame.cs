/*
 * Builds and drives the whole game on top of the shared engine. The constructor creates the engine
 * and the save device, loads settings (or falls back to defaults with one player) and configures a
 * fixed-step, full-screen landscape graphics device. LoadContent sets up the engine, then shows a
 * logo screen under a fade, and the fade's end action starts loading on a thread-pool worker. That
 * worker registers and initializes every menu screen, preloads the audio while raising a 0–1
 * loading progress, opens the main menu (or the opening story on first run, or a chosen level),
 * then fades the logo away. Update and the Activated event auto-pause a running level whenever the
 * window is not active.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using Arands.Core;
using Arands.GameState;
using System.Threading;
using Microsoft.Xna.Framework.Input.Touch;
using EasyStorage;
using System.IO.IsolatedStorage;
using Highscores;

namespace Throng
{
    public class BallsGame : Game
    {
        GraphicsDeviceManager graphics;

        /// <summary>
        /// Set to true here. Update and BallsGame_Activated check it before calling
        /// ShowPauseIfInGame.
        /// </summary>
        bool autoPauseEnabled = true;

        /// <summary>
        /// -1 means a normal start through the menus. A value of 0 or more makes DoInitialLoadAsync
        /// load straight into that level id, after which it is reset to -1.
        /// </summary>
        int loadToLevelId = -1;

        float musicVolume = 1.0f;

        int previousSong = -1;

        /// <summary>
        /// Both landscape orientations are allowed, so the device may flip between them but never
        /// switches to portrait.
        /// </summary>
        DisplayOrientation fixDisplayOrientation = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;

        public BallsGame()
        {
            // need to do this before game engine used
            ComponentSettings.CreateComponentFunction = CreateThrongComponent;

            // turns on all the other stuff
            new Arands.Core.Engine();

            // Avoid monogame debug overlay
            Input.UseControllers = false;

            // establish a file save device proper interfacing (covers WP)
            EasyStorage.IsolatedStorageSaveDevice storage = new EasyStorage.IsolatedStorageSaveDevice();
            // The engine created just above is now reached through Engine.Instance, so the save
            // device is attached before any settings or user data are loaded.
            Arands.Core.Engine.Instance.SaveDevice = storage;

            // Any exception while loading the settings file lands in the catch, which replaces it
            // with fresh defaults rather than stopping start-up.
            try
            {
                XmlSerializerUtil.Load<GameSettings>("Content/GameSettings.xml");
            }
            catch
            {
                // something wrong with settings file! throw away and start again
                new GameSettings();

                // The default player uses the Player1 character file, character 0, controller 0
                // and a random name, giving the menus at least one player to work with.
                PlayerInstanceSettings player = new PlayerInstanceSettings();
                player.CharacterFile = "Players/Player1";
                player.CharacterId = 0;
                player.ControllerIndex = 0;
                player.PlayerName = RandomNames.GetRandomName();
                GameSettings.Instance.Players.Add(player);
            }
            // This runs after both paths above, so settings always exist when user data is loaded.
            MainMenuScreen.LoadUserDataOnceOff();
            MainMenuScreen.IsFreeVersion = true;

            IsFixedTimeStep = true;
            // 1/61 s is about 16.39 ms, so the fixed step asks for roughly 61 updates a second.
            TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 61.0);

            // Set up your graphics device manager as normal.
            graphics = new GraphicsDeviceManager(this);
            graphics.IsFullScreen = true;
            graphics.SupportedOrientations = fixDisplayOrientation;

            // The window's current client size is only a first preference.
            // graphics_PreparingDeviceSettings can replace it with the display size or with
            // configured sizes.
            graphics.PreferredBackBufferWidth = Window.ClientBounds.Width;
            graphics.PreferredBackBufferHeight = Window.ClientBounds.Height;

            // The highscore component is added but disabled, so the game loop does not update it
            // on its own. It shares the engine's save device.
            HighscoreComponent component = new HighscoreComponent(this, "Square Off");
            Components.Add(component);
            component.Enabled = false;
            component.SaveDevice = Engine.Instance.SaveDevice;

            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);
        }

        /// <summary>
        /// Runs while the device is being created and sets the final back-buffer size. If the game
        /// is full screen and FullscreenUseDisplaySize is set, it uses the adapter's current
        /// display mode. If full screen without that flag, it uses the configured fullscreen width
        /// and height. Otherwise it uses the windowed width and height. The constructor sets
        /// IsFullScreen to true, so the windowed branch runs only if that is changed later. It also
        /// turns on vsync and turns off multisampling, and sets a Color back buffer with a 24-bit
        /// depth buffer that has no stencil.
        /// </summary>
        void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            graphics.SynchronizeWithVerticalRetrace = true;
            graphics.PreferMultiSampling = false;

            if (graphics.IsFullScreen)
            {
                if (GameSettings.Instance.Graphics.FullscreenUseDisplaySize)
                {
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth
                        = e.GraphicsDeviceInformation.Adapter.CurrentDisplayMode.Width;
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight
                        = e.GraphicsDeviceInformation.Adapter.CurrentDisplayMode.Height;
                }
                else
                {
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth
                         = GameSettings.Instance.Graphics.FullscreenWidth;
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight
                        = GameSettings.Instance.Graphics.FullscreenHeight;
                }
            }
            else
            {
                e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth
                    = GameSettings.Instance.Graphics.WindowedWidth;
                e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight
                    = GameSettings.Instance.Graphics.WindowedHeight;
            }
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferFormat = SurfaceFormat.Color;

            e.GraphicsDeviceInformation.PresentationParameters.DepthStencilFormat = DepthFormat.Depth24;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // In XNA-style games, base.Initialize also calls LoadContent. So by the next lines,
            // Engine.Instance.Setup has run and the engine's sprite batch can be handed to the
            // resume manager.
            base.Initialize();

            OnlineScores.Initialise();

            AndroidGameWindow gw = this.Window as AndroidGameWindow;
            // The Android window gets a resume manager that draws the "UI\\Resuming" asset with
            // the engine's sprite batch when the game comes back to the foreground.
            gw.SetResumer(new ResumeManager(Services, Engine.Instance.SpriteBatch, "UI\\Resuming"));
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // The engine needs the graphics manager before the camera's viewport can be read from
            // the created device.
            Engine.Instance.Setup(graphics);
            // The camera sits 20 units along Z and is turned by pi (180°) about Y, so it looks
            // back toward the origin.
            Engine.Instance.Camera.Position = new Vector3(0, 0, 20);
            Engine.Instance.Camera.Rotation = new Vector3(0, MathHelper.Pi, 0);
            Engine.Instance.Camera.Viewport = graphics.GraphicsDevice.Viewport;
            // Resource lookups go through the Android activity that hosts the game.
            Engine.Instance.Resources = new AndroidResourcesProxy(Game.Activity);


            // CONTAINS all Xna content - ASSEMBLIES!!!
            Engine.Instance.Assemblies.AddAssembly("ThrongContent", typeof(Player).Assembly);

            // Only the logo and fade screens are built here. Everything else loads later, off the
            // game thread, when the fade ends.
            ShowIntro();

            // Re-activating the window pauses a running level, the same way Update does while the
            // window is inactive.
            Activated += new EventHandler<EventArgs>(BallsGame_Activated);
        }

        void BallsGame_Activated(object sender, EventArgs e)
        {
            if (autoPauseEnabled)
            {
                ShowPauseIfInGame();
            }
        }

        /// <summary>
        /// Registers every menu, story, tutorial and loading screen under the name used to look it
        /// up, and reports loading progress while doing so.
        /// </summary>
        private void SetupMenuScreens()
        {
            MainMenuScreen menuScreen = new MainMenuScreen();
            Engine.Instance.GameScreens.Add("MainMenu", menuScreen);
            menuScreen.ExitGameMethod = Exit;
            // The first progress step after the main menu is registered spans 0.05 to 0.1.
            LoadingProgress.LogProgress(0.05f, 0.1f);

            FullVersionScreen full = new FullVersionScreen();
            Engine.Instance.GameScreens.Add("FullVersion", full);

            LevelSelectScreen select = new LevelSelectScreen();
            select.GameMode = ThrongGameMode.Campaign;
            Engine.Instance.GameScreens.Add("LevelSelect", select);

            Engine.Instance.GameScreens.Add("EditProfile", new ProfileEditScreen());
            Engine.Instance.GameScreens.Add("Options", new GameOptionsScreen());
            Engine.Instance.GameScreens.Add("Highscores", new HighscoreScreen());
            Engine.Instance.GameScreens.Add("Stats", new StatsScreen());

            Engine.Instance.GameScreens.Add("StatsAndHelp", new MainMenuExtrasScreen());

            Engine.Instance.GameScreens.Add("Help", new HelpScreenWp7());

            // Story screens form a chain: each names the screen that follows it, and a null next
            // name ends the sequence (StoryStart4, StoryEnd3).
            Engine.Instance.GameScreens.Add("StoryStart1", new StoryScreen(
                "Screens/StoryStart1", new Vector2(-80, 170), 2.5f, "StoryStart2"));
            Engine.Instance.GameScreens.Add("StoryStart2", new StoryScreen(
                "Screens/StoryStart2", new Vector2(-115, 0), 3.0f, "StoryStart3"));
            Engine.Instance.GameScreens.Add("StoryStart3", new StoryScreen(
                "Screens/StoryStart3", new Vector2(-65, 25), 2.5f, "StoryStart4"));
            Engine.Instance.GameScreens.Add("StoryStart4", new StoryScreen(
                "Screens/StoryStart4", new Vector2(65, -25), 2, null,"pickup_armour"));

            Engine.Instance.GameScreens.Add("StoryEnd1", new StoryScreen(
                "Screens/StoryEnd1", new Vector2(-80, 140), 3f, "StoryEnd2"));
            Engine.Instance.GameScreens.Add("StoryEnd2", new StoryScreen(
                "Screens/StoryEnd2", new Vector2(-80, 140), 3f, "StoryEnd3"));
            Engine.Instance.GameScreens.Add("StoryEnd3", new StoryScreen(
                "Screens/StoryEnd3", new Vector2(-80, 140), 3f, null));

            // Tutorial screens
            Engine.Instance.GameScreens.Add("Tute1", new TuteScreen(
                "Screens/Tute1Move", TuteState.Move, "Tute2"));
            Engine.Instance.GameScreens.Add("Tute2", new TuteScreen(
                "Screens/Tute2Shoot", TuteState.Shoot, "Tute3"));
            Engine.Instance.GameScreens.Add("Tute3", new TuteScreen(
                "Screens/Tute3SwitchToBomb", TuteState.SwitchToBomb, "Tute4"));
            Engine.Instance.GameScreens.Add("Tute4", new TuteScreen(
                "Screens/Tute4ShootBomb", TuteState.ShootBomb, "Tute5"));
            Engine.Instance.GameScreens.Add("Tute5", new TuteScreen(
                "Screens/Tute5End", TuteState.EndTute, null));

            Engine.Instance.GameScreens.Add("LoadingScreen", new LoadingScreen());
            Engine.Instance.GameScreens.Add("Resume", new ResumeScreen());


            // Each screen moves progress forward by 0.017, with each step starting at the previous
            // maximum. For example, 0.1 becomes 0.117, then 0.134.
            float screenIncr = 0.017f;

            foreach (GameScreen screen in Engine.Instance.GameScreens.AllStates.Values)
            {
                LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + screenIncr);
                // Screens that are already initialized, such as ones set up in ShowIntro, are
                // skipped so they are not initialized twice.
                if (screen.IsInitialized == false)
                    screen.Initialize();
            }
            // However many screens there were, this phase of loading ends at 0.5.
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, 0.5f);

            ConnectionStatus.RefreshStatus();
            
        }

        /// <summary>
        /// Registers the music tracks, then preloads every sound effect under the key the game
        /// plays it by, advancing loading progress before each one.
        /// </summary>
        private void InitAudio()
        {
            AudioManager audio = Engine.Instance.Audio;

            audio.AddMediaPlayerSong("musak_05", "Audio/Project/musak05");
            audio.AddMediaPlayerSong("musak_01", "Audio/Project/musak01");
            audio.AddMediaPlayerSong("musak_07", "Audio/Project/musak07");
            audio.AddMediaPlayerSong("musak_05", "Audio/Project/musak05");
            audio.AddMediaPlayerSong("musak_06", "Audio/Project/musak06");
            audio.AddMediaPlayerSong("musak_08", "Audio/Project/musak08");

            // There are 39 preload steps of 0.0125 each, which adds 0.4875. Starting from 0.5
            // after the screens, progress reaches 0.9875, and DoInitialLoadAsync then closes it at
            // 1.
            float soundIncr = 0.0125f;

            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("shot", "Audio/Project/shot_noise_reduced");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("shot_and_reload", "Audio/Project/shot_and_reload");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("shot_multi", "Audio/Project/shot_multi");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("bomb_explosion", "Audio/Project/bomb_explosion_1");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("bomb_bounce", "Audio/Project/bomb_bounce");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("bomb_beep", "Audio/Project/bomb_beep");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("bomb_fuse_loop", "Audio/Project/fuse_loop", true);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("missile_explosion", "Audio/Project/missile_explosion");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("crate_break", "Audio/Project/crate_break");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("ball_multi_splat", "Audio/Project/ball_multi_splat", false, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("ball_small_splat", "Audio/Project/ball_small_splat", false, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("ball_small_squelch", "Audio/Project/ball_small_squelch", false, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("ball_small_thud", "Audio/Project/ball_small_thud", false, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("attack_chomp", "Audio/Project/attack_chomp", false, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("enemy_ship_damage", "Audio/Project/enemy_ship_damage");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("enemy_ship_explode", "Audio/Project/enemy_ship_explode");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("enemy_ship_teleport", "Audio/Project/enemy_ship_teleport");


            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("menu_back", "Audio/Project/menu_back", false, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("menu_forward", "Audio/Project/menu_forward", false, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("menu_up_down", "Audio/Project/menu_up_down", false, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("menu_negative", "Audio/Project/menu_negative", false, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            // This entry reuses the menu_up_down asset under its own key, with different extra
            // arguments from the menu_up_down entry.
            audio.PreloadSoundEffect("menu_left_right", "Audio/Project/menu_up_down", false, 1.0f, 0.3f, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("multi_1", "Audio/Project/multi_1");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("multi_2", "Audio/Project/multi_2");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("multi_3", "Audio/Project/multi_3");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("bonus_1", "Audio/Project/bonus_1");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("bonus_2", "Audio/Project/bonus_2");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("bonus_3", "Audio/Project/bonus_3");

            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("pickup_armour", "Audio/Project/pickup_armour");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("pickup_health", "Audio/Project/pickup_health");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("pickup_speed", "Audio/Project/pickup_speed");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("pickup_weapon", "Audio/Project/pickup_weapon");

            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("missile_fire", "Audio/Project/missile_fire");

            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("die_1", "Audio/Project/die_1");
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("player_damage_1", "Audio/Project/player_damage_1", false, 0.5f, 0.0f, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("player_bigjet_loop", "Audio/Project/player_bigjet_loop", true, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("player_jet_loop", "Audio/Project/player_jet_loop", true, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("player_bigjet_start", "Audio/Project/player_bigjet_start", false, 1);
            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, LoadingProgress.CurrentMax + soundIncr);
            audio.PreloadSoundEffect("player_jet_start", "Audio/Project/player_jet_start", false, 1);

        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // On the first frame the window is inactive, input gets one update with zero elapsed
            // time before it is disabled. It stays disabled until the window is active again.
            bool mainWindowIsActive = (base.IsActive);

            // From demo, will do for now
            if (Input.Enabled &&
                (!mainWindowIsActive))
                Input.Update(0f);
            Input.Enabled = mainWindowIsActive;

            // This repeats every inactive frame. ShowPauseIfInGame only acts when a level is on
            // top and can be paused.
            if (autoPauseEnabled && (!mainWindowIsActive))
            {
                ShowPauseIfInGame();
            }

            // The engine updates its screens and world first. base.Update then updates the game
            // components.
            Engine.Instance.Update(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// The logo screen shows first. The fade screen is set to fade out over a half time of 0.5
        /// s, and when it finishes it calls DoInitialLoad to start the real loading.
        /// </summary>
        private void ShowIntro()
        {
            // logo screen holds all static screens for intro
            LogoScreen introScreen = new LogoScreen();
            Engine.Instance.GameScreens.Add("LogoScreen", introScreen);
            // will load all other screens, slowly replacing the above with them
            introScreen.Initialize();
            introScreen.Activate();

            FadeScreen fade = new FadeScreen();
            Engine.Instance.GameScreens.Add("FadeScreen", fade);
            fade.Initialize();
            fade.Activate();
            fade.AdvanceToFadeOut();
            fade.FadeTimeHalf = 0.5f; // display time
            fade.ActionToRunAtEnd = DoInitialLoad;
        }

        /// <summary>
        /// Pauses only when the top screen is a LevelScreen or HudSquareOne and the PlayingScreen
        /// reports that it can pause now. Any exception is swallowed, so a pause attempt during a
        /// screen change cannot break Update or activation. For example, if a screen lookup returns
        /// null, the resulting exception is simply ignored.
        /// </summary>
        private static void ShowPauseIfInGame()
        {
            try
            {
                {
                    if (Engine.Instance.GameScreens == null)
                        return;

                    GameScreen screen = Engine.Instance.GameScreens.PeekState();

                    if (screen is LevelScreen ||
                        screen is HudSquareOne)
                    {
                        PlayingScreen playingScreen = Engine.Instance.GameScreens.GetScreen<PlayingScreen>();
                        if (playingScreen.CanPauseInCurrentState)
                        {

                            PauseScreen pauseScreen = Engine.Instance.GameScreens.GetScreen<PauseScreen>();
                            if (pauseScreen != null)
                                pauseScreen.Activate();
                        }
                    }
                }
            }
            catch { }
        }

        private void DoInitialLoad()
        {
            // The loading runs on a thread-pool thread, so the game loop keeps updating and
            // drawing the logo and fade screens meanwhile.
            System.Threading.ThreadPool.QueueUserWorkItem(DoInitialLoadAsync);
        }

        // Set up all the menu screens, AFTER graphics device was created
        private void DoInitialLoadAsync(object asyncState)
        {
            System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
            timer.Start();

            SetupMenuScreens();

            InitAudio();

            LoadingProgress.LogProgress(LoadingProgress.CurrentMax, 1);


            Engine.Instance.GameScreens.ProcessAddRemoveInserts();
            // The main menu is activated first, so it sits underneath any story or level screen
            // opened on top of it below.
            Engine.Instance.GameScreens.GetScreen<MainMenuScreen>().Activate(true); 
            if (loadToLevelId < 0)
            {
                if (GameSettings.Instance.Status.IsFirstLoad)
                {
                    // The first-run flag is cleared before SaveStatus, so the saved state no
                    // longer counts as a first load and the opening story plays only once.
                    GameSettings.Instance.Status.IsFirstLoad = false;
                    Engine.Instance.GameScreens.GetScreen<StoryScreen>("StoryStart1").Activate(true);
                    Engine.Instance.Audio.PlaySong(4, 0.5f);
                    MainMenuScreen.SaveStatus();
                }
            }
            else
            {
                // For a direct start, the chosen level becomes current and level select is
                // activated. HandleLoadDirectlyToLevel then moves on into the level itself.
                GameSettings.Instance.CurrentLevelId = loadToLevelId;
                Engine.Instance.GameScreens.GetScreen<GameScreen>("LevelSelect").Activate(true);
            }
            Engine.Instance.GameScreens.ProcessAddRemoveInserts();

            // ensure rotation interaction configured
            GameSettings.Instance.Options.AutoFire = true;

            if (loadToLevelId >= 0)
            {
                HandleLoadDirectlyToLevel();
                // Cleared after use, so the direct-to-level path runs only once.
                loadToLevelId = -1;
            }
            // remove the logo screen
            FadeScreen fade = Engine.Instance.GameScreens.GetScreen<FadeScreen>();
            // The fade screen from ShowIntro is reused. Its end action is cleared so DoInitialLoad
            // is not queued a second time, and the logo screen is popped at the fade's midpoint.
            fade.Activate();
            fade.ActionToRunAtEnd = null;
            fade.FadeTimeHalf = 0.5f; // half of display time
            fade.ActionToRunAtMiddle = () =>
            {
                Engine.Instance.GameScreens.PopState("LogoScreen");
            };

            timer.Stop();
            // The stopwatch covers the whole load, from screen set-up to the final fade, and the
            // time is written to debug output.
            System.Diagnostics.Debug.WriteLine(string.Format("DoInitialLoad time: {0}", timer.Elapsed));
        }

        /// <summary>
        /// Loads the current level straight away, skipping the menus. Each player is reset to
        /// character 0, named by position ("Player0", "Player1", …) and given the default player
        /// settings. The camera is placed instantly at Z 42, with position and target equal so it
        /// does not pan. After the level starts, the code looks at the second-highest active
        /// screen, so at least two screens must be active. If that screen is the HUD, playing or
        /// loading screen, the resume screen is activated on top; the loading screen case passes
        /// true to Activate.
        /// </summary>
        private static void HandleLoadDirectlyToLevel()
        {
            int count = 0;
            foreach (PlayerInstanceSettings player in GameSettings.Instance.Players)
            {
                player.CharacterId = 0;
                player.PlayerName = "Player" + count.ToString();
                player.Settings = Engine.Instance.Content.LoadFromData<BallsPlayerSettings>("Players/BallsPlayerDefaultSettings");
                count++;
            }

            Engine.Instance.Camera.Update(0.01f);
            Engine.Instance.Camera.Mode = CameraMode.PanInstant;
            Engine.Instance.Camera.FollowSpeed = 1.0f;
            Engine.Instance.Camera.Position = new Vector3(0, 0, 42);
            Engine.Instance.Camera.TargetPos = new Vector3(0, 0, 42);
            // This goes after the camera is placed, so the level loads with the camera already at
            // its final position.
            MainMenuScreen.LoadCurrentLevel();

            Engine.Instance.Audio.Update();
            Engine.Instance.Audio.Update();
            Engine.Instance.Audio.Update();
            // The level is initiated after it has loaded. ProcessAddRemoveInserts then brings the
            // active-screen list up to date before it is inspected.
            Engine.Instance.GameScreens.GetScreen<PlayingScreen>().InitiateLevel();
            Engine.Instance.GameScreens.ProcessAddRemoveInserts();

            GameScreen previousScreen = Engine.Instance.GameScreens.ActiveStates[Engine.Instance.GameScreens.ActiveStates.Count - 2];
            if (previousScreen is HudSquareOne || previousScreen is PlayingScreen || previousScreen is LoadingScreen)
            {
                ResumeScreen resume = Engine.Instance.GameScreens.GetScreen<ResumeScreen>();
                if (previousScreen is LoadingScreen)
                    resume.Activate(true);
                else
                    resume.Activate();
                Engine.Instance.GameScreens.ProcessAddRemoveInserts();
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The engine draws its screens first, then base.Draw draws the game components.
            Engine.Instance.Draw();

            base.Draw(gameTime);
        }

        /// <summary>
        /// This is the factory the constructor registers as
        /// ComponentSettings.CreateComponentFunction. It maps a fully qualified class name to a new
        /// instance of that class, so every call returns a separate object. A name with no matching
        /// case returns null.
        /// </summary>
        private Component CreateThrongComponent(string className)
        {
            Component component = null;
            switch (className)
            {
                // things like the player have the ability to load
                // a new weapon - needs to create new ones each time,
                // do not place instance in other code - use new
                case "Throng.GunWeapon":
                    component = new GunWeapon();
                    break;
                case "Throng.Projectile":
                    component = new Projectile();
                    break;
                case "Throng.ShotgunWeapon":
                    component = new ShotgunWeapon();
                    break;
                case "Throng.ShotgunProjectile":
                    component = new ShotgunProjectile();
                    break;
                case "Throng.BombWeapon":
                    component = new BombWeapon();
                    break;
                case "Throng.Bomb":
                    component = new Bomb();
                    break;
                case "Arands.Core.ComponentParticleEmitter":
                    component = new ComponentParticleEmitter();
                    break;
                case "Throng.MissileWeapon":
                    component = new MissileWeapon();
                    break;
                case "Throng.MissileProjectile":
                    component = new MissileProjectile();
                    break;
                case "Throng.Trigger":
                    component = new Trigger();
                    break;
                case "Throng.PlatformGroup":
                    component = new PlatformGroup();
                    break;
                case "Throng.CrateSpawner":
                    component = new CrateSpawner();
                    break;
                case "Throng.Crate":
                    component = new Crate();
                    break;
                case "Throng.Debris":
                    component = new Debris();
                    break;
                case "Throng.EnemySpawnZone":
                    component = new EnemySpawnZone();
                    break;
                case "Throng.EnemyPath":
                    component = new EnemyPath();
                    break;
                case "Throng.EnemyBall":
                    component = new EnemyBall();
                    break;
                case "Throng.EnemyShip":
                    component = new EnemyShip();
                    break;
                case "Throng.EnemyShipNasty":
                    component = new EnemyShipNasty();
                    break;
                case "Throng.EnemyBullet":
                    component = new EnemyBullet();
                    break;
                case "Throng.Pickup":
                    component = new Pickup();
                    break;
                case "Throng.LevelParticles":
                    component = new LevelParticles();
                    break;
                case "Throng.ShipTracker":
                    component = new ShipTracker();
                    break;
                case "Throng.EnemyBlip":
                    component = new EnemyBlip();
                    break;
            }
            return component;
        }
    }
}
