/*
 * Exercises the engine layer under the game: the screen stack, timed deactivation, update and draw
 * order, component creation, content caching, key and mouse mapping, bone animation, particle
 * emitters and Farseer physics. Tests that need a graphics device or real input build a Host,
 * which is a MonoGame window driven one frame at a time. The other tests only reset the engine
 * through TestHost.NewEngine and call the classes directly. Engine.Instance is one shared object,
 * so each test makes a new engine first and registers the screens it uses before it touches them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Arands.Core;
using Arands.GameState;
using Arands.Physics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Throng.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// A game window with the engine set up and run each frame as BallsGame does. Tests step
        /// the engine themselves, or run frames as Game.Run does (the window's events, then a
        /// frame) with input given through xdotool on the window.
        /// </summary>
        sealed class Host : Game
        {
            /// <summary>
            /// Xdotool anchors this title with ^ and $, so the search matches only this window, and
            /// only while Window.Title keeps this exact text.
            /// </summary>
            const string Title = "engine-tests";
            readonly GraphicsDeviceManager graphics;
            /// <summary>
            /// Game's non-public platform object and its SdlRunLoop method, fetched by reflection
            /// so Frame can make SDL hand over pending window and input events before each frame.
            /// </summary>
            readonly object platform;
            readonly MethodInfo pumpEvents;
            /// <summary>
            /// The sum of every dt given to Step, used as total game time. Two Step(0.3f) calls
            /// give totals of 0.3 and 0.6, each with 0.3 elapsed.
            /// </summary>
            double total;

            /// <summary>
            /// Binds SDL's own show-window function from the SDL2 library, so the window can be
            /// shown directly through SDL.
            /// </summary>
            [DllImport("libSDL2-2.0.so.0")]
            static extern void SDL_ShowWindow(IntPtr window);

            /// <summary>
            /// The order matters. The engine is made new before the GraphicsDeviceManager and
            /// LoadContent use Engine.Instance. The reflection lookups come before Frame, which
            /// invokes them. With IsFixedTimeStep false, each RunOneFrame does one update with the
            /// real elapsed time instead of catching up in fixed steps.
            /// </summary>
            public Host()
            {
                TestHost.NewEngine();
                graphics = new GraphicsDeviceManager(this);
                Window.Title = Title;
                IsFixedTimeStep = false;
                Input.Enabled = true;
                platform = typeof(Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this);
                pumpEvents = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.Instance | BindingFlags.NonPublic);
                // The first RunOneFrame initialises the game, which runs LoadContent and sets the
                // engine up on the new graphics device before the window is shown.
                RunOneFrame();
                // Shown, with its first events handled, as a running game's window is before a player touches it.
                SDL_ShowWindow(Window.Handle);
                Frame();
            }

            protected override void LoadContent()
            {
                // Setup needs the graphics device, so it runs here rather than in the constructor.
                // Registering the content assembly lets classes named in the game's data be
                // created by class name.
                Engine.Instance.Setup(graphics);
                Engine.Instance.Assemblies.AddAssembly("ThrongContent", typeof(BallsGame).Assembly);
            }

            protected override void Update(GameTime gameTime)
            {
                Engine.Instance.Update(gameTime);
            }

            protected override void Draw(GameTime gameTime)
            {
                Engine.Instance.Draw();
            }

            /// <summary>One engine frame of dt seconds, updated and drawn.</summary>
            public void Step(float dt)
            {
                total += dt;
                Engine.Instance.Update(new GameTime(TimeSpan.FromSeconds(total), TimeSpan.FromSeconds(dt)));
                Engine.Instance.Draw();
            }

            /// <summary>
            /// Mirrors one pass of Game.Run. SDL events are handled first, so key and mouse changes
            /// made by xdotool reach MonoGame, and then one frame runs. The 5 ms sleep lets real
            /// time pass so each variable-length frame has a nonzero elapsed time. It also gives
            /// the separate xdotool process time for its input to arrive.
            /// </summary>
            public void Frame()
            {
                pumpEvents.Invoke(platform, null);
                RunOneFrame();
                Thread.Sleep(5);
            }

            public void RunUntil(Func<bool> done)
            {
                // done is checked before each of up to 600 frames, which is at least 3 s given
                // Frame's sleep. It is checked once more afterwards, so a condition that turns
                // true on the last frame still passes.
                for (int i = 0; i < 600 && !done(); i++)
                    Frame();
                Assert.True(done(), "the input never took effect");
            }

            /// <summary>Runs xdotool with this window as %1.</summary>
            public void Xdotool(string args)
            {
                // "search --sync" waits until a window with exactly this title exists and puts it
                // first in xdotool's window stack. Later commands in the same call address it as
                // %1.
                args = "search --sync --name ^" + Title + "$ " + args;
                using Process p = Process.Start(new ProcessStartInfo("xdotool", args.Split(' ')));
                // A run that takes longer than 30 s, or that exits with a code other than 0, fails
                // the test.
                Assert.True(p.WaitForExit(30000), "xdotool did not answer");
                Assert.Equal(0, p.ExitCode);
            }
        }

        /// <summary>A screen that writes its updates and draws to a shared log.</summary>
        sealed class LogScreen : GameScreen
        {
            /// <summary>
            /// One list shared by every LogScreen in a test. Each entry is a verb plus the screen's
            /// Name, so the list records the order across screens.
            /// </summary>
            readonly List<string> log;

            public LogScreen(List<string> log)
            {
                this.log = log;
            }

            public override void Update()
            {
                // Logged before base.Update, so the entry shows the order in which the manager
                // reaches screens, whatever the base call then does.
                log.Add("update " + Name);
                base.Update();
            }

            public override void Draw()
            {
                log.Add("draw " + Name);
                base.Draw();
            }
        }

        /// <summary>A component class only this test assembly has.</summary>
        public sealed class TestOnlyComponent : Component
        {
        }

        /// <summary>
        /// Adds the screen to the manager under name without activating it, making a plain
        /// GameScreen when none is given.
        /// </summary>
        static GameScreen Register(string name, GameScreen screen = null)
        {
            screen = screen ?? new GameScreen();
            Engine.Instance.GameScreens.Add(name, screen);
            return screen;
        }

        [Fact]
        public void StackChangesWaitForProcessAddRemoveInsertsAndPutScreensWhereAsked()
        {
            TestHost.NewEngine();
            GameScreenManager screens = Engine.Instance.GameScreens;
            GameScreen a = Register("A"), b = Register("B"), c = Register("C");

            // Activation is only queued: ActiveStates stays empty until ProcessAddRemoveInserts
            // applies the queue.
            a.Activate();
            Assert.Empty(screens.ActiveStates);
            screens.ProcessAddRemoveInserts();
            b.Activate();
            Assert.Equal(new[] { a }, screens.ActiveStates);
            screens.ProcessAddRemoveInserts();
            Assert.Equal(new[] { a, b }, screens.ActiveStates);
            Assert.Same(a, b.ParentState);

            // Positions count down from the top of the stack. On [a, b], depth 1 puts c just under
            // b, giving [a, c, b]. PeekState still returns the top screen, b.
            c.Activate(1);
            screens.ProcessAddRemoveInserts();
            Assert.Equal(new[] { a, c, b }, screens.ActiveStates);
            Assert.Same(b, screens.PeekState());

            // A pop and an insert of the same screen in one batch move C rather than copy it.
            // Popping a name that was never registered is ignored without an exception. On [a, b],
            // depth 2 lies under both, giving [c, a, b].
            screens.PopState("C");
            screens.PopState("Unknown");
            screens.InsertState("C", 2);
            screens.ProcessAddRemoveInserts();
            Assert.Equal(new[] { c, a, b }, screens.ActiveStates);

            // Taking a screen off by pop and taking it off by Remove both clear IsActivated once
            // the queue is processed.
            screens.PopState("A");
            screens.Remove("B");
            screens.ProcessAddRemoveInserts();
            Assert.Equal(new[] { c }, screens.ActiveStates);
            Assert.False(a.IsActivated);
            Assert.False(b.IsActivated);
        }

        [Fact]
        public void TimedDeactivationTakesTheScreenOffOnceItsTimeHasPassed()
        {
            using Host host = new Host();
            GameScreenManager screens = Engine.Instance.GameScreens;
            GameScreen a = Register("A"), b = Register("B");
            a.Activate();
            b.Activate();

            // A delayed Deactivate keeps the screen on until engine time passes the delay: it is
            // still there after 0.3 s and gone after 0.6 s. No explicit ProcessAddRemoveInserts is
            // needed, because stepping the engine applies the change.
            b.Deactivate(0.5f);
            host.Step(0.3f);
            Assert.Equal(new[] { a, b }, screens.ActiveStates);
            Assert.True(b.IsActivated);
            host.Step(0.3f);
            Assert.Equal(new[] { a }, screens.ActiveStates);
            Assert.False(b.IsActivated);

            // An untimed Deactivate is still only queued until the next processing.
            a.Deactivate();
            screens.ProcessAddRemoveInserts();
            Assert.Empty(screens.ActiveStates);
        }

        [Fact]
        public void UpdatesAndDrawsPassToTheScreenBelowOnlyWhileTheTopPassesThem()
        {
            using Host host = new Host();
            List<string> log = new List<string>();
            GameScreen bottom = Register("Bottom", new LogScreen(log)), top = Register("Top", new LogScreen(log));
            bottom.Activate();
            top.Activate();

            // Updates run from the top screen down and draws run from the bottom up, so the top
            // screen is drawn last, over the one below.
            host.Step(0.02f);
            Assert.Equal(new[] { "update Top", "update Bottom", "draw Bottom", "draw Top" }, log);

            // With both pass flags off, the bottom screen gets neither an update nor a draw, while
            // the top screen still gets both.
            top.PassUpdate = false;
            top.PassDraw = false;
            log.Clear();
            host.Step(0.02f);
            Assert.Equal(new[] { "update Top", "draw Top" }, log);
        }

        [Fact]
        public void ComponentsComeFromTheCreateFunctionFirstElseByClassNameFromRegisteredAssemblies()
        {
            Engine engine = TestHost.NewEngine();
            GameScreen screen = new GameScreen();
            Component made = new Component();
            List<string> asked = new List<string>();
            // The function receives the class name and is asked first. Returning null falls
            // through to the lookup by class name in the registered assemblies.
            ComponentSettings.CreateComponentFunction = name =>
            {
                asked.Add(name);
                return name == "Made" ? made : null;
            };
            try
            {
                ComponentSettings fromFunction = new ComponentSettings { Name = "First", ClassName = "Made" };
                // The function's own object is used as returned. The settings' Name, the settings
                // object and the parent screen are set on it.
                Component c = fromFunction.CreateComponent(screen);
                Assert.Same(made, c);
                Assert.Equal("First", c.Name);
                Assert.Same(fromFunction, c.Settings);
                Assert.Same(screen, c.ParentScreen);

                string className = typeof(TestOnlyComponent).FullName;
                ComponentSettings byName = new ComponentSettings { Name = "Second", ClassName = className };
                // The class exists only in the test assembly, so before that assembly is
                // registered the lookup fails with ArgumentException or a subclass of it.
                Assert.ThrowsAny<ArgumentException>(() => byName.CreateComponent(screen));
                engine.Assemblies.AddAssembly("ThrongTests", typeof(EngineTests).Assembly);
                Component d = byName.CreateComponent(screen);
                Assert.IsType<TestOnlyComponent>(d);
                Assert.Equal("Second", d.Name);
                Assert.Same(byName, d.Settings);
                // The function was asked on every call, including the one that threw.
                Assert.Equal(new[] { "Made", className, className }, asked);
            }
            finally
            {
                // CreateComponentFunction is static, so it is cleared in finally to keep it out of
                // other tests even when an assertion fails.
                ComponentSettings.CreateComponentFunction = null;
            }
        }

        [Fact]
        public void LoadFromDataSharesOneInstanceAndACopyIsAFreshReadOfTheFile()
        {
            // MonoGame reads data only once there is a graphics device.
            using Host host = new Host();
            ContentTracker content = Engine.Instance.Content;
            const string layout = "Screens/FullVersion";
            // Without the copy flag, LoadFromData caches by path and returns the same object on
            // every call.
            List<ComponentSettings> shared = content.LoadFromData<List<ComponentSettings>>(layout);
            Assert.Same(shared, content.LoadFromData<List<ComponentSettings>>(layout));

            // With true, each call reads the file again into a new object. Changes to that object
            // stay out of the cached one, and later uncached calls still return the original.
            List<ComponentSettings> copy = content.LoadFromData<List<ComponentSettings>>(layout, true);
            Assert.NotSame(shared, copy);
            Assert.NotSame(copy, content.LoadFromData<List<ComponentSettings>>(layout, true));
            Assert.Equal(shared.ConvertAll(s => s.Name), copy.ConvertAll(s => s.Name));
            copy[0].Name = "Changed";
            Assert.NotEqual("Changed", shared[0].Name);
            Assert.Same(shared, content.LoadFromData<List<ComponentSettings>>(layout));
        }

        [Fact]
        public void KeysReachTheMappedButtonsInTheFrameTheyGoDown()
        {
            using Host host = new Host();
            // windowfocus sends the key to this window. The key is held down rather than tapped,
            // so its state can be checked over several frames.
            host.Xdotool("windowfocus keydown Return");
            host.RunUntil(() => Input.ButtonDownMapped(Input.ButtonID.Action));
            // JustDown holds only in the frame where the button first goes down. One more frame
            // with the key still held keeps Down true and turns JustDown false.
            Assert.True(Input.ButtonJustDownMapped(Input.ButtonID.Action));
            host.Frame();
            Assert.True(Input.ButtonDownMapped(Input.ButtonID.Action));
            Assert.False(Input.ButtonJustDownMapped(Input.ButtonID.Action));
            host.Xdotool("keyup Return");
            host.RunUntil(() => !Input.ButtonDownMapped(Input.ButtonID.Action));
            Assert.True(Input.ButtonJustUpMapped((int)Input.ButtonID.Action));

            // Escape is Android's Back key: the Cancel menu button and the pads' Back button.
            host.Xdotool("keydown Escape");
            host.RunUntil(() => Input.ButtonDownMapped(Buttons.Back));
            Assert.True(Input.ButtonJustDownMapped(Input.ButtonID.Cancel));
            Assert.True(Input.ButtonJustDownMapped(Buttons.Back));
            host.Xdotool("keyup Escape");
            host.RunUntil(() => !Input.ButtonDownMapped(Buttons.Back));
        }

        [Fact]
        public void MouseTouchOnTheLeftHalfDrivesTheLeftStickAndEndsInATap()
        {
            using Host host = new Host();
            // The player's choice in the options: the stick centres where the touch starts.
            TouchTwinStick.LeftStickStyle = TouchStickStyle.Floating;
            // The centre of the left half of the screen, the side that drives the left stick.
            int x = Engine.Instance.ScreenWidth / 4, y = Engine.Instance.ScreenHeight / 2;
            // A full stick throw is taken as one eighth of the screen height; a 480-pixel-high
            // screen gives 60 pixels.
            int radius = (int)(0.125f * Engine.Instance.ScreenHeight);

            // After --window %1, coordinates are relative to this window. --sync waits until the
            // pointer has moved before button 1 goes down, so the touch starts at (x, y).
            host.Xdotool("mousemove --window %1 --sync " + x + " " + y + " mousedown 1");
            host.RunUntil(() => TouchTwinStick.JustTouched);
            Assert.Equal(new Vector2(x, y), TouchTwinStick.TouchStartPos);
            Assert.True(TouchTwinStick.UsingLeftStick);
            Assert.False(TouchTwinStick.UsingRightStick);

            // Dragged up and right by a stick radius each way: the stick is full, pointing up-right (Y up).
            host.Xdotool("mousemove --window %1 " + (x + radius) + " " + (y - radius));
            host.RunUntil(() => Input.PadThumbStickLeft(0) != Vector2.Zero);
            Vector2 stick = Input.PadThumbStickLeft(0);
            // A drag of one radius right and one radius up is √2 radii from the start, yet the
            // length is 1, so the stick does not pass full. The angle is π/4 because screen y
            // grows downward while the stick's y points up.
            Assert.Equal(1, stick.Length(), 2);
            Assert.Equal(MathHelper.PiOver4, (float)Math.Atan2(stick.Y, stick.X), 2);

            host.Xdotool("mouseup 1");
            // Lifting the button ends the touch as a tap, and the left stick goes back to zero.
            host.RunUntil(() => TouchTwinStick.JustTapped);
            Assert.False(TouchTwinStick.UsingLeftStick);
            Assert.Equal(Vector2.Zero, Input.PadThumbStickLeft(0));
        }

        /// <summary>A shoulder bone with a hand one unit along it; "Swing" turns the shoulder 0 to 90 degrees in a second.</summary>
        static Character Arm(AnimPlayMode startMode, AnimLoopMode loopMode)
        {
            // Bone 1 has bone 0 as its parent and sits one unit along its x axis, so turning the
            // shoulder swings the hand on a unit circle. Initialize runs after the bones and anim
            // are added, and SetAnim and Play run after Initialize.
            Character c = new Character();
            c.Bones.Add(new CharacterBone { Name = "Shoulder" });
            c.Bones.Add(new CharacterBone { Name = "Hand", Parent = 0, Offset = new Vector2(1, 0) });
            Anim swing = new Anim { Duration = 1, StartMode = startMode, LoopMode = loopMode };
            // With keys of 0 at time 0 and π/2 at time 1, the asserted angles are π/2 times the
            // position in the anim, as in a linear blend.
            swing.Channels.Add(new AnimationChannelRotation { BoneIndex = 0, Times = { 0, 1 }, Values = { 0, MathHelper.PiOver2 } });
            c.Anims["Swing"] = swing;
            c.Initialize();
            c.SetAnim("Swing");
            c.CurrentAnim.Play();
            return c;
        }

        /// <summary>The shoulder's angle after frames of the given lengths.</summary>
        static float Swing(Character c, params float[] frames)
        {
            foreach (float dt in frames)
            {
                // Character.Update takes no time argument, so each frame's length is set on the
                // shared engine before the update.
                Engine.Instance.TimeDelta = dt;
                c.Update();
            }
            return c.Bones[0].RotRadians;
        }

        [Fact]
        public void AnimWrapsTurnsBackOrStopsAtItsEndAsItsModesSay()
        {
            TestHost.NewEngine();
            Character loop = Arm(AnimPlayMode.Loop, AnimLoopMode.Loop);
            // Loop mode: 0.5 s gives π/4. Another 0.75 s reaches 1.25, which wraps to 0.25 and
            // gives π/8.
            Assert.Equal(MathHelper.PiOver4, Swing(loop, 0.5f), 3);
            Assert.Equal(MathHelper.PiOver2 / 4, Swing(loop, 0.75f), 3);

            Character bounce = Arm(AnimPlayMode.Loop, AnimLoopMode.Reverse);
            // Reverse mode: 0.5 s then 0.75 s reaches 1.25, which turns back to 0.75 and gives
            // 3π/8. A further 0.5 s runs backward to 0.25, giving π/8.
            Assert.Equal(MathHelper.PiOver2 * 3 / 4, Swing(bounce, 0.5f, 0.75f), 3);
            Assert.Equal(MathHelper.PiOver2 / 4, Swing(bounce, 0.5f), 3);

            Character once = Arm(AnimPlayMode.Once, AnimLoopMode.Loop);
            // Once mode: 1.25 s stops at the end, π/2, and switches PlayMode to Stop. A later
            // frame leaves the angle there.
            Assert.Equal(MathHelper.PiOver2, Swing(once, 0.5f, 0.75f), 3);
            Assert.Equal(AnimPlayMode.Stop, once.CurrentAnim.PlayMode);
            Assert.Equal(MathHelper.PiOver2, Swing(once, 0.5f), 3);
        }

        [Fact]
        public void BoneTransformsFollowTheAnimatedPoseAndTheWorldMatrix()
        {
            TestHost.NewEngine();
            Character arm = Arm(AnimPlayMode.Loop, AnimLoopMode.Loop);
            // One full second leaves the shoulder at π/2, which turns the hand's offset (1, 0)
            // into (0, 1). Adding the world translation (5, 2) puts the hand at (5, 3).
            Swing(arm, 1f);
            arm.MatrixWorld = Matrix.CreateTranslation(5, 2, 0);
            // MatrixWorld must be set before the copy. The hand's position is then read from the
            // character's own AbsoluteTransforms.
            arm.CopyAbsoluteTransformsTo(arm.AbsoluteTransforms);
            Vector2 hand = Vector2.Transform(Vector2.Zero, arm.AbsoluteTransforms[1]);
            Assert.Equal(5, hand.X, 3);
            Assert.Equal(3, hand.Y, 3);
        }

        [Fact]
        public void BurstEmitterStopsEmittingAfterItsBurstAndDeactivatesOnceItsParticlesAreDone()
        {
            using Host host = new Host();
            GameScreen level = Register("Level");
            level.Activate();
            ComponentParticleEmitter emitter = (ComponentParticleEmitter)new ParticleEmitterSettings("Particles/JetpackFire").CreateComponent(level);
            emitter.Initialize();
            // The particle lifetime from the loaded settings sets how long the emitter must stay
            // on after its burst.
            float life = emitter.system.Settings.Duration;
            bool deactivated = false;
            emitter.Deactivated += c => deactivated = true;

            // As EnemyShip does for a spawn: a one second burst, gone once its last particles are.
            emitter.Activate(level);
            emitter.EmitBurstTime = 1;
            // The emitter goes off once the one-second burst and a full particle life have both
            // passed; a life of 1 s gives 2 s.
            emitter.Deactivate(1 + life);
            host.Step(0.5f);
            Assert.True(emitter.EmitEnabled);
            // Total time is now 1.1 s, past the 1 s burst. Emission stops, but the emitter stays
            // in the level while its particles finish.
            host.Step(0.6f);
            Assert.False(emitter.EmitEnabled);
            Assert.Contains(emitter, level.Components);
            // Steps the remaining life in quarter seconds and then 0.1 s more, so the total passes
            // 1 + life. A life of 1 s gives 0.5 + 0.6 + 1.0 + 0.1 = 2.2 s.
            while (life > 0)
            {
                host.Step(0.25f);
                life -= 0.25f;
            }
            host.Step(0.1f);
            Assert.False(emitter.IsActivated);
            Assert.DoesNotContain(emitter, level.Components);
            Assert.True(deactivated);
        }

        static PhysicsElementSettings Box(float width, float height, bool isStatic, Vector2 bodyOffset)
        {
            // The corners are centred on the body, so a box 1 unit high reaches half a unit above
            // and below its centre. bodyOffset shifts the body away from the object's position.
            PhysicsElementSettings e = new PhysicsElementSettings();
            e.Body.IsStatic = isStatic;
            e.Body.Offset = bodyOffset;
            float x = width / 2, y = height / 2;
            e.Geoms.Add(new GeomContent { Verts = new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) } });
            return e;
        }

        [Fact]
        public void CharacterPhysicsObjectStandsOnAStaticPlatformUnderGravity()
        {
            // No Host is needed here: the physics runs on its own PhysicsSimulator without a
            // graphics device.
            Character character = new Character { PhysicsSettings = new PhysicsObjectSettings() };
            character.PhysicsSettings.Elements.Add(Box(1, 1, false, new Vector2(0, 1)));
            PhysicsObjectSettings platform = new PhysicsObjectSettings();
            platform.Elements.Add(Box(20, 1, true, Vector2.Zero));

            // The gravity LevelScreen starts its simulator with.
            PhysicsSimulator simulator = new PhysicsSimulator(-10f * Vector2.UnitY);
            platform.CreateObject(Vector2.Zero).AddTo(simulator);
            PhysicsObject body = character.PhysicsSettings.CreateObject(new Vector2(2, 4));
            body.AddTo(simulator);
            Body b = body.Elements[0].Body;
            // The body sits at the object's position plus the element's offset: (2, 4) + (0, 1) =
            // (2, 5).
            Assert.Equal(new Vector2(2, 5), b.Position);

            // 180 steps of 1/60 s make 3 s. Falling the 4 units from y 5 to y 1 under a gravity of
            // 10 takes about 0.9 s, which leaves about two seconds to settle.
            for (int i = 0; i < 180; i++)
                simulator.Update(1 / 60f);

            // Resting on the platform's top (y 0.5) with its half height below its centre.
            Assert.Equal(1, b.Position.Y, 1);
            Assert.Equal(2, b.Position.X, 1);
            Assert.True(b.LinearVelocity.Length() < 0.1f, "still moving at " + b.LinearVelocity);
        }
    }
}
