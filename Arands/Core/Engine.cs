using System;
using System.Collections.Generic;
using System.Reflection;
using Arands.GameState;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Arands.Core
{
    /// <summary>
    /// The engine singleton: screens, content, audio, camera and the frame's timing. It is made
    /// before the graphics device exists; Setup finishes it once the device is there.
    /// </summary>
    public class Engine
    {
        public static Engine Instance { get; set; }

        public AssemblyManager Assemblies { get; } = new AssemblyManager();
        public GameScreenManager GameScreens { get; } = new GameScreenManager();
        public AudioManager Audio { get; } = new AudioManager();
        public CameraManager Camera { get; } = new CameraManager();
        public GameServiceContainer Services { get; } = new GameServiceContainer();
        public ContentTracker Content { get; }
        public GraphicsDevice Device { get; private set; }
        public SpriteBatch SpriteBatch { get; private set; }
        public IResourcesProxy Resources { get; set; }
        public ISaveDevice SaveDevice { get; set; }
        public string GameName { get { return "Throng"; } }
        public bool IsTrialMode { get { return Guide.IsTrialMode; } }

        /// <summary>Frames until a garbage collection is run; 0 means none is pending.</summary>
        public int GarbageCollectCounter { get; set; }

        public event Action<int, int> OnScreenSizeChanged;

        public int ScreenWidth { get; private set; }
        public int ScreenHeight { get; private set; }
        public float ScreenAspectRatio { get { return (float)ScreenWidth / ScreenHeight; } }
        /// <summary>Pixels per density-independent pixel; the desktop has no density scaling.</summary>
        public float ScreenLogicalDensity { get { return 1f; } }

        public float TimeDelta { get; set; }
        public double TimeTotal { get; private set; }

        public Engine()
        {
            if (Instance != null)
                throw new InvalidOperationException("The engine is already initialised.");
            Instance = this;
            Content = new ContentTracker(Services) { RootDirectory = "Content" };
        }

        public void Setup(GraphicsDeviceManager graphics)
        {
            Services.AddService(typeof(IGraphicsDeviceService), graphics);
            Device = graphics.GraphicsDevice;
            SpriteBatch = new SpriteBatch(Device);
            ScreenWidth = Device.PresentationParameters.BackBufferWidth;
            ScreenHeight = Device.PresentationParameters.BackBufferHeight;
            Camera.Viewport = Device.Viewport;
        }

        public void Update(GameTime gameTime)
        {
            TimeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            TimeTotal = gameTime.TotalGameTime.TotalSeconds;

            PresentationParameters pp = Device.PresentationParameters;
            if (pp.BackBufferWidth != ScreenWidth || pp.BackBufferHeight != ScreenHeight)
            {
                ScreenWidth = pp.BackBufferWidth;
                ScreenHeight = pp.BackBufferHeight;
                Camera.Viewport = Device.Viewport;
                if (OnScreenSizeChanged != null)
                    OnScreenSizeChanged(ScreenWidth, ScreenHeight);
            }

            Input.Update(TimeDelta);
            GameScreens.Update(TimeDelta);
            Camera.Update(TimeDelta);
            Audio.Update();

            if (GarbageCollectCounter > 0 && --GarbageCollectCounter == 0)
                GC.Collect();
        }

        public void Draw()
        {
            Device.Clear(Color.Black);
            GameScreens.Draw();
        }
    }

    /// <summary>
    /// Assemblies registered under a name: content naming a type in that assembly loads it from
    /// the given one, and component class names are looked up in them.
    /// </summary>
    public class AssemblyManager
    {
        readonly Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();

        public AssemblyManager()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                Assembly a;
                lock (assemblies)
                    assemblies.TryGetValue(new AssemblyName(e.Name).Name, out a);
                return a;
            };
        }

        public void AddAssembly(string name, Assembly assembly)
        {
            lock (assemblies)
                assemblies[name] = assembly;
        }

        /// <summary>A type by full name from the engine assembly or a registered one, or null.</summary>
        internal Type FindType(string fullName)
        {
            Type t = typeof(Engine).Assembly.GetType(fullName);
            lock (assemblies)
                foreach (Assembly a in assemblies.Values)
                    t = t ?? a.GetType(fullName);
            return t;
        }
    }
}
