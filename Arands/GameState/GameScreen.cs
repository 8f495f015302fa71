using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Arands.GameState
{
    using Arands.Core;
    using Arands.Util;

    /// <summary>
    /// A screen: its components, the commands it runs and its place on the screen stack.
    /// Activate puts it on the stack (after Initialize if needed) and calls OnActivate at once;
    /// Deactivate(t) takes it off after t seconds, calling OnDeactivate while it is still on the
    /// stack. A layout named by ObjectSettingsFile (a List&lt;ComponentSettings&gt; asset) is
    /// loaded by Initialize into named components.
    /// </summary>
    public class GameScreen
    {
        public static RasterizerState RasterizerState { get; } = RasterizerState.CullNone;

        readonly List<Component> updating = new List<Component>();
        readonly List<ComponentCommand> running = new List<ComponentCommand>();
        readonly List<IDrawable2D> drawables = new List<IDrawable2D>();
        string loadedSettingsFile;
        bool deactivating;
        float deactivateTotal;
        // Set by Activate(true): the in-transition completes at once.
        protected bool skipTransitionIn;

        protected ContentTracker content;
        protected string ObjectSettingsFile;
        /// <summary>Narrower screens shrink the layout so this aspect ratio still fits.</summary>
        protected float minAspectRatio;
        /// <summary>Seconds left until a timed Deactivate completes.</summary>
        protected float deactivateTime;
        /// <summary>Whether NavigateBack returns to ParentState.</summary>
        protected bool CanNavigateBack = true;

        public bool PassDraw = true;
        public bool PassUpdate = true;
        public float TransitionTime = 0.25f;

        public string Name { get; set; }
        public bool IsInitialized { get; protected set; }
        public bool IsActivated { get; private set; }
        /// <summary>The top screen when this one was put on the stack.</summary>
        public GameScreen ParentState { get; private set; }
        public ContentTracker Content { get { return content; } set { content = value; } }
        public List<Component> Components { get; } = new List<Component>();
        /// <summary>Components by Id, whether active or not.</summary>
        public List<Component> DefaultComponents { get; } = new List<Component>();
        public List<ComponentCommand> Commands { get; } = new List<ComponentCommand>();
        public RenderBatch[] RenderBatches { get; } = new RenderBatch[Enum.GetValues(typeof(DrawType)).Length];

        protected bool IsDeactivating { get { return deactivating; } }
        /// <summary>Progress of a timed deactivation, 0..1.</summary>
        protected float DeactivateAmount { get { return deactivateTotal > 0 ? 1 - deactivateTime / deactivateTotal : 1; } }

        /// <summary>The 2D components in drawing order (back first).</summary>
        protected List<IDrawable2D> drawable2D
        {
            get
            {
                drawables.Clear();
                foreach (Component c in Components)
                    if (c is IDrawable2D)
                        drawables.Add((IDrawable2D)c);
                for (int i = 0; i < drawables.Count; i++)
                    ((Component)drawables[i]).DrawDepth = 1 - (i + 1f) / (drawables.Count + 1f);
                return drawables;
            }
        }

        /// <summary>Pixels per screen-height unit of this screen's layout.</summary>
        internal float PixelsPerUnit
        {
            get
            {
                Engine e = Engine.Instance;
                return e.ScreenAspectRatio < minAspectRatio ? e.ScreenWidth / minAspectRatio : e.ScreenHeight;
            }
        }

        /// <summary>
        /// Loads the layout once, initializes components not yet initialized and marks the screen
        /// initialized; it may be called again.
        /// </summary>
        public virtual void Initialize()
        {
            if (ObjectSettingsFile != null && ObjectSettingsFile != loadedSettingsFile)
            {
                loadedSettingsFile = ObjectSettingsFile;
                foreach (ComponentSettings s in Engine.Instance.Content.Load<List<ComponentSettings>>(ObjectSettingsFile))
                {
                    Component c = s.CreateComponent(this);
                    AddToDefaultComponents(c);
                    if (s.ActivateByDefault)
                        AddComponent(c);
                }
            }
            foreach (Component c in Components.ToArray())
                if (!c.IsInitialized)
                    c.Initialize();
            foreach (Component c in DefaultComponents.ToArray())
                if (!c.IsInitialized)
                    c.Initialize();
            IsInitialized = true;
        }

        public void Activate()
        {
            Activate(0);
        }

        public void Activate(bool skipTransition)
        {
            skipTransitionIn = skipTransition;
            Activate(0);
        }

        public void Activate(float insertIndexFromTop)
        {
            Activate((int)insertIndexFromTop);
        }

        /// <summary>Puts the screen on the stack that many places below the top (0: on top).</summary>
        public void Activate(int insertIndexFromTop)
        {
            GameScreenManager screens = Engine.Instance.GameScreens;
            GameScreen top = screens.PeekState();
            // Activated again while it stands on the stack, the screen starts over where it stands:
            // a fade asked for again from its own middle action fades once more, and level select
            // under a finished level stays under what opens over it.
            if (insertIndexFromTop == 0 && IsActivated && !deactivating && screens.IsOnStack(this))
            {
                OnActivate();
                return;
            }
            if (!IsInitialized)
                Initialize();
            if (!IsActivated && top != this)
                ParentState = top;
            IsActivated = true;
            deactivating = false;
            screens.Queue(this, insertIndexFromTop);
            OnActivate();
        }

        public void Deactivate()
        {
            if (!IsActivated)
                return;
            IsActivated = false;
            deactivating = false;
            deactivateTime = 0;
            // OnDeactivate runs while the screen still counts on the stack, so a screen it opens
            // "below the top" lands where this one was; one that activates itself again stays.
            OnDeactivate();
            if (!IsActivated)
                Engine.Instance.GameScreens.Queue(this, -1);
        }

        public void Deactivate(float t)
        {
            if (!IsActivated || deactivating)
                return;
            deactivating = true;
            deactivateTime = deactivateTotal = t;
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        // Stack changes made by name: they take the screen on or off without the callbacks.
        internal void SetOnStack(bool onStack)
        {
            IsActivated = onStack;
            deactivating = false;
        }

        // Remove of an active screen deactivates it.
        internal void Removed()
        {
            if (IsActivated)
            {
                IsActivated = false;
                deactivating = false;
                OnDeactivate();
            }
        }

        internal void UpdateDeactivation(float dt)
        {
            if (deactivating && (deactivateTime -= dt) <= 0)
                Deactivate();
        }

        /// <summary>Goes back to ParentState, unless CanNavigateBack is false.</summary>
        public virtual void NavigateBack()
        {
            if (!CanNavigateBack)
                return;
            Deactivate(TransitionTime);
            if (ParentState != null)
                ParentState.Activate();
        }

        public virtual object SaveState()
        {
            return null;
        }

        public virtual void RestoreState(object state)
        {
        }

        /// <summary>Adds the component to the active ones (once) and marks it activated.</summary>
        public virtual void AddComponent(Component c)
        {
            if (!Components.Contains(c))
                Components.Add(c);
            c.ParentScreen = this;
            c.IsActivated = true;
        }

        public virtual void RemoveComponent(Component c)
        {
            Components.Remove(c);
            c.IsActivated = false;
        }

        public void AddToDefaultComponents(Component c)
        {
            c.Id = DefaultComponents.Count;
            DefaultComponents.Add(c);
        }

        /// <summary>The component with that name and type, active ones first, or null.</summary>
        public T Get<T>(string name) where T : Component
        {
            foreach (Component c in Components)
                if (c.Name == name && c is T)
                    return (T)c;
            foreach (Component c in DefaultComponents)
                if (c.Name == name && c is T)
                    return (T)c;
            return null;
        }

        public T Get<T>() where T : Component
        {
            foreach (Component c in Components)
                if (c is T)
                    return (T)c;
            foreach (Component c in DefaultComponents)
                if (c is T)
                    return (T)c;
            return null;
        }

        public RenderBatch GetBatch(DrawType t)
        {
            return RenderBatches[(int)t] ?? (RenderBatches[(int)t] = new RenderBatch());
        }

        public void RegisterTexture(DrawType t, Texture2D tex)
        {
            GetBatch(t).Register(tex);
        }

        /// <summary>Updates the components, counts down their timed deactivations and runs due commands.</summary>
        public virtual void Update()
        {
            float dt = Engine.Instance.TimeDelta;
            updating.Clear();
            updating.AddRange(Components);
            foreach (Component c in updating)
            {
                if (!c.IsActivated)
                    continue;
                c.Update();
                c.UpdateDeactivation(dt);
            }

            running.Clear();
            running.AddRange(Commands);
            foreach (ComponentCommand command in running)
            {
                command.TimeLeft -= dt;
                if (command.TimeLeft <= 0)
                {
                    Commands.Remove(command);
                    command.TimeLeft = command.DelayTime;
                    command.Execute(this);
                }
            }
        }

        /// <summary>Draws the 3D components through the camera, then the 2D ones.</summary>
        public virtual void Draw()
        {
            bool drew3D = false;
            for (int i = 0; i < Components.Count; i++)
            {
                IDrawable3D d = Components[i] as IDrawable3D;
                if (d != null && d.Visible && d.DrawType != DrawType.Hidden)
                {
                    d.Draw();
                    drew3D = true;
                }
            }
            if (drew3D)
                RenderBatch.RenderAll(RenderBatches);

            List<IDrawable2D> list = drawable2D;
            if (list.Count == 0)
                return;
            SpriteBatch batch = Engine.Instance.SpriteBatch;
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, RasterizerState);
            foreach (IDrawable2D d in list)
                if (d.Visible)
                    d.Draw();
            batch.End();
        }

        protected Component2DSprite AddSprite(string texture, Vector2 size, Vector2 position, Vector2 pivot, bool visible = true, Vector4 uvRect = default(Vector4))
        {
            return AddSprite(texture, size, position, pivot, 0f, visible, uvRect);
        }

        /// <summary>Creates an image component and adds it; it starts hidden when visible is false.</summary>
        protected Component2DSprite AddSprite(string texture, Vector2 size, Vector2 position, Vector2 pivot, float rotation, bool visible, Vector4 uvRect)
        {
            OverlayImageSettings s = new OverlayImageSettings { TextureName = texture, Size = size, Position = position, Pivot = pivot, UVRect = uvRect, Visible = visible };
            Component2DSprite sprite = (Component2DSprite)s.CreateComponent(this);
            sprite.RotRadians = rotation;
            AddComponent(sprite);
            return sprite;
        }

        /// <summary>A progress bar, added like AddSprite; the int argument is not used.</summary>
        protected LevelBarSprite AddLevelBar(string texture, string borderTexture, Vector2 size, Vector2 position, Vector2 pivot, int unused, bool visible, Vector4 uvRect, Vector4 borderUvRect)
        {
            LevelBarSettings s = new LevelBarSettings
            {
                TextureName = texture, BorderTextureName = borderTexture, Size = size, Position = position,
                Pivot = pivot, Visible = visible, UVRect = uvRect, BorderUVRect = borderUvRect,
            };
            LevelBarSprite bar = (LevelBarSprite)s.CreateComponent(this);
            AddComponent(bar);
            return bar;
        }

        /// <summary>Creates a text component, aligned in the box of the given size, and adds it.</summary>
        protected Component2DText AddText(string font, string text, Color tint, Vector2 fontHeight, Vector2 position, Vector2 size, HorizontalAlignment align, bool visible, string className = null)
        {
            OverlayTextSettings s = new OverlayTextSettings { FontName = font, Text = text, Tint = tint, FontScreenHeight = fontHeight, Position = position, Size = size, AlignH = align };
            if (className != null)
                s.ClassName = className;
            Component2DText t = (Component2DText)s.CreateComponent(this);
            t.Visible = visible;
            AddComponent(t);
            return t;
        }

        protected Component2DText AddText(string font, string text, Color tint, Vector2 fontHeight, Vector2 position, bool visible = true)
        {
            return AddText(font, text, tint, fontHeight, position, Vector2.Zero, HorizontalAlignment.Left, visible);
        }
    }
}
