/*
 * A static polygon region that tests each player's position against its shape once per frame. It
 * records which players are inside and compares with the previous frame: OnEnter is raised when
 * the zone first gains a player, and OnExit when it empties. Entering also queues the settings'
 * enter commands on the screen. Settings must be applied before Initialize, which builds the body
 * and geometry that Update and EditableVerts rely on.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

using Arands.Core;
using Arands.GameState;


namespace Throng
{
    [ActorAttribute("Sensor", "Dynamics", typeof(Throng.Sensor))]
    public class Sensor : ThrongLevelComponent, IEditablePath2D
    {
        /// <summary>
        /// Read only in Initialize when the geometry is built, so changing it later leaves the
        /// existing geometry as it is.
        /// </summary>
        protected float collisionGridSize = 0.5f;
        
        public SensorSettings Settings;

        protected FarseerGames.FarseerPhysics.Collisions.Geom geom;

        public List<Vector2> EditableVerts
        {
            get
            {
                // Returns a copy of the world vertices. Editing this list does not move the shape;
                // only assigning through the setter does.
                return new List<Vector2>(geom.WorldVertices);
            }
            set
            {
                Vector2[] varray = new Vector2[value.Count];
                for (int i = 0; i < value.Count; i++)
                    varray[i] = value[i];

                geom.SetVertices(new Vertices(varray));
            }
        }

        public float CollisionGridSize
        {
            get { return collisionGridSize; }
            set { collisionGridSize = value; }
        }

        #region Activation-related variables

        public bool sensorActivated = false;

        public bool SensorActivated
        {
            get { return sensorActivated; }
            set { sensorActivated = value;  }
        }
        public bool sensorEnabled = true;

        public bool SensorEnabled
        {
            get { return sensorEnabled; }
            set { sensorEnabled = value;  }
        }
        #endregion

        #region Level Update Assets

        protected internal Body body;

        // Regular [Update()] data
        public List<Player> PlayersInZone = new List<Player>(4);

        protected internal FarseerGames.FarseerPhysics.Collisions.Vertices vertices;

        #endregion

        public Sensor()
            : base()
        {
            // Default settings keep Settings non-null until ApplySettings replaces them.
            Settings = new SensorSettings();
        }

        #region ComponentSettings Methods

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);

            // A wrong settings type makes this throw after base.ApplySettings has already run.
            Settings = settings as SensorSettings;

            if (Settings == null)
                throw new ArgumentOutOfRangeException("Needed SensorSettings.");
        }

        #endregion

        #region ScriptedDelegates

        [ScriptedDelegateAttribute]
        public Action<Sensor> OnInitialize;

        [ScriptedDelegateAttribute]
        public Action<bool> OnUpdate;

        [ScriptedDelegateAttribute]
        public SimpleAction OnEnter;

        [ScriptedDelegateAttribute]
        public SimpleAction OnExit;

        #endregion

        public override void Initialize()
        {
            base.Initialize();

            vertices = new Vertices(Settings.Vertices);
            body = BodyFactory.Instance.CreatePolygonBody(Screen.PhysicsSim2D, vertices, 1.0f);

            body.IsStatic = true;
            // The static body is placed at the polygon's centroid.
            body.Position = vertices.GetCentroid();            
            geom = GeomFactory.Instance.CreatePolygonGeom(Screen.PhysicsSim2D, body, vertices, CollisionGridSize);            
            // The geometry takes part in no collisions and is only queried by point through
            // Collide in Update.
            geom.IsSensor = true;
            geom.CollisionCategories = CollisionCategory.None;
            geom.CollidesWith = CollisionCategory.None;
            geom.Tag = this;            

            foreach (ComponentCommand command in Settings.EnterCommands)
            {
                // Commands are initialised once here and then re-queued on every entry.
                command.Initialize(Screen);
            }

            if (OnInitialize != null)
            {
                OnInitialize(this);
            }
        }
        
        public override void Update()
        {
            bool previouslyActivated = SensorActivated;
            // Both values are rebuilt from scratch each frame, so a disabled sensor reads as empty
            // and inactive.
            SensorActivated = false;
            PlayersInZone.Clear();

            if (SensorEnabled)
            {
                foreach (Player player in Screen.Players)
                {
                    if (geom.Collide(new Vector2(player.Position.X, player.Position.Y)))
                    {
                        PlayersInZone.Add(player);
                        SensorActivated = true;
                    }
                }
            }

            // Events fire only on a change from the previous frame. A player who stays inside for
            // ten frames triggers OnEnter once. If the sensor is disabled while active, the next
            // update counts as an exit and OnExit fires.
            if (previouslyActivated == false && SensorActivated == true)
            {
                if (OnEnter != null)
                {
                    OnEnter();
                }

                foreach (var command in Settings.EnterCommands)
                {
                    Screen.Commands.Add(command);
                }
            }
            else if (previouslyActivated == true && SensorActivated == false)
            {
                if (OnExit != null)
                {
                    OnExit();
                }

                // A once-only sensor switches off on its first exit, so later visits raise no
                // events and queue no commands.
                if (Settings.ActivateOnceOnly)
                    SensorEnabled = false;
            }

            if (OnUpdate != null)
            {
                // Called every frame, whether or not the state changed.
                OnUpdate(SensorActivated);
            }
        }
    }

}
