using System;
using Arands.Fsm;
using Arands.GameState;
using Microsoft.Xna.Framework.Content;

namespace Arands.Core
{
    /// <summary>
    /// Base of every object a screen holds. A component is activated while it is in its screen's
    /// Components list: the screen updates and draws it, and counts down a timed deactivation.
    /// </summary>
    public class Component
    {
        protected bool isActivated;
        protected bool countingDownToDeactivate;

        /// <summary>Called after the component has been deactivated; a field, so it can be assigned or added to.</summary>
        public Action<Component> Deactivated;

        public string Name { get; set; } = "";
        public bool Enabled { get; set; } = true;
        public GameScreen ParentScreen { get; set; }
        public FSMachine StateMachine { get; set; }
        public ComponentSettings Settings;
        /// <summary>Seconds left of a timed deactivation; a negative value cancels it.</summary>
        public float TimeUntilDeactivate { get; set; }
        /// <summary>The index in the screen's DefaultComponents, or -1.</summary>
        public int Id { get; internal set; } = -1;
        public bool IsInitialized { get; protected set; }
        public bool IsActivated { get { return isActivated; } internal set { isActivated = value; } }
        public bool IsCountingDownToDeactivate { get { return countingDownToDeactivate; } }

        // Layer depth given by the screen for 2D drawing in back-to-front order.
        internal float DrawDepth;

        public virtual void Initialize()
        {
            IsInitialized = true;
        }

        public virtual void ApplySettings(ComponentSettings settings)
        {
            Settings = settings;
        }

        public virtual void Update()
        {
        }

        public virtual void HandleCommand(ComponentCommand command)
        {
        }

        /// <summary>
        /// Adds the component to the screen (if it is not there yet), cancels a timed
        /// deactivation and calls OnActivate, also when it was already active.
        /// </summary>
        public void Activate(GameScreen screen)
        {
            ParentScreen = screen;
            countingDownToDeactivate = false;
            if (!isActivated)
                screen.AddComponent(this);
            OnActivate(screen);
        }

        public void Deactivate()
        {
            if (!isActivated)
                return;
            countingDownToDeactivate = false;
            ParentScreen.RemoveComponent(this);
            isActivated = false;
            OnDeactivate();
            if (Deactivated != null)
                Deactivated(this);
        }

        /// <summary>Deactivates after t seconds of the screen's updates.</summary>
        public void Deactivate(float t)
        {
            TimeUntilDeactivate = t;
            countingDownToDeactivate = true;
        }

        protected virtual void OnActivate(GameScreen parentScreen)
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        // Run by the screen after Update.
        internal void UpdateDeactivation(float dt)
        {
            if (!countingDownToDeactivate)
                return;
            if (TimeUntilDeactivate < 0)
                countingDownToDeactivate = false;
            else if ((TimeUntilDeactivate -= dt) <= 0)
                Deactivate();
        }
    }

    /// <summary>
    /// Settings a component is created from. In content, the base fields come first: Name and
    /// ClassName as nullable strings (ContentReaderExtensions.ReadStringNullable), then
    /// ActivateByDefault as a Boolean; derived readers call base.Read before their own fields.
    /// </summary>
    public class ComponentSettings
    {
        public delegate Component CreateComponentFunc(string className);

        /// <summary>Asked first for a class name; returns null for names it does not know.</summary>
        public static CreateComponentFunc CreateComponentFunction;

        public string Name;
        public string ClassName;
        public bool ActivateByDefault = true;

        public virtual void Read(ContentReader input)
        {
            ReadBase(input);
        }

        internal void ReadBase(ContentReader input)
        {
            Name = input.ReadStringNullable();
            ClassName = input.ReadStringNullable();
            ActivateByDefault = input.ReadBoolean();
        }

        /// <summary>
        /// Creates the component named by ClassName (through CreateComponentFunction, else by the
        /// full type name in the engine assembly or the registered assemblies) and applies these
        /// settings to it. It is neither initialized nor activated.
        /// </summary>
        public Component CreateComponent(GameScreen screen)
        {
            Component c = CreateComponentFunction == null ? null : CreateComponentFunction(ClassName);
            if (c == null)
                c = (Component)Activator.CreateInstance(Engine.Instance.Assemblies.FindType(ClassName));
            c.ParentScreen = screen;
            c.Name = Name ?? "";
            c.ApplySettings(this);
            return c;
        }
    }

    /// <summary>Reads the base fields of a ComponentSettings (also the base part of reflectively read settings).</summary>
    public class ComponentSettingsReader : ContentTypeReader<ComponentSettings>
    {
        protected override ComponentSettings Read(ContentReader input, ComponentSettings existingInstance)
        {
            if (existingInstance == null)
                existingInstance = new ComponentSettings();
            existingInstance.ReadBase(input);
            return existingInstance;
        }
    }

    public enum CommandType
    {
        Activate,
        Deactivate,
        Distort,
        Custom,
    }

    /// <summary>
    /// A delayed command: once added to a screen's Commands it counts TimeLeft down and then
    /// runs OnExecute, or else applies its CommandType to the component called Name (Activate,
    /// Deactivate, or HandleCommand for the others). It is then removed and TimeLeft is reset to
    /// DelayTime, so it can be added again.
    /// </summary>
    public class ComponentCommand
    {
        public string Name;
        public CommandType CommandType;
        public int CommandTypeCustom;
        public object args;
        public float DelayTime;

        [ContentSerializerIgnore]
        public float TimeLeft;

        [ContentSerializerIgnore]
        public Action OnExecute;

        GameScreen screen;

        public static ComponentCommand CreateCommand(GameScreen screen, string name, CommandType type, object args, float delay)
        {
            ComponentCommand command = new ComponentCommand { Name = name, CommandType = type, args = args, DelayTime = delay };
            command.Initialize(screen);
            return command;
        }

        public void Initialize(GameScreen s)
        {
            screen = s;
            TimeLeft = DelayTime;
        }

        internal void Execute(GameScreen runner)
        {
            if (OnExecute != null)
            {
                OnExecute();
                return;
            }
            GameScreen s = screen ?? runner;
            Component target = s.Get<Component>(Name);
            if (target == null)
                return;
            if (CommandType == CommandType.Activate)
                target.Activate(s);
            else if (CommandType == CommandType.Deactivate)
                target.Deactivate();
            else
                target.HandleCommand(this);
        }
    }
}
