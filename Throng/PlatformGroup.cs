namespace Throng
{
    using System;
    using System.Collections.Generic;
    using Arands.Core;
    using Arands.Diagnostics;
    using Microsoft.Xna.Framework;
    using FarseerGames.FarseerPhysics.Dynamics;
    using FarseerGames.FarseerPhysics.Collisions;
    using FarseerGames.FarseerPhysics.Factories;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Static level collision built from polygon contours. All pieces share one static body, and
    /// each geom is tagged with this group.
    /// </summary>
    public class PlatformGroup : ThrongLevelComponent
    {
        public PlatformSettings Settings;
        public Component3DModel Model;

        public Body Body;
        public List<Geom> Geoms = new List<Geom>();
        /// <summary>
        /// This is the default category applied to every geom. It must be set before Initialize to
        /// take effect.
        /// </summary>
        public CollisionCategory CollisionCategories = CollisionCategory.Cat1;

        public PlatformGroup() { }

        public PlatformGroup(PlatformSettings settings) { ApplySettings(settings); }

        #region Initialization Methods

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);

            Settings = settings as PlatformSettings;

            if (Settings == null)
            {
                // A null settings argument would throw NullReferenceException here rather than
                // this exception.
                throw new ArgumentOutOfRangeException("ApplySettings parameter has incorrect component settings type. Needed PlatformSettings, got " + settings.GetType().Name);
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Infinite mass and inertia along with IsStatic keep the body from moving when things
            // collide with it.
            Body = BodyFactory.Instance.CreateBody(this.Screen.PhysicsSim2D, float.PositiveInfinity, float.PositiveInfinity);
            Body.IsStatic = true;

            // Load the collisions vertices from the content file, if possible.
            if (!string.IsNullOrEmpty(Settings.CollisionsFile))
            {
                // A collisions file, when one is given, replaces any inline Vertices in the
                // settings.
                Settings.Vertices = Screen.Content.Load<List<Vector2[]>>(Settings.CollisionsFile);
            }

            // Go through each contour in the file, and add each part as a different plaform
            // vertices.            
            foreach (Vector2[] points in Settings.Vertices)
            {
                Vertices vertices = new Vertices(points);
                // Each contour is decomposed into pieces, passing 100 as the second argument.
                // Every piece becomes its own geom on the shared body.
                Vertices[] parts = Polygon.DecomposeVertices(vertices, 100);

                foreach (Vertices part in parts)
                {
                    Geom geom = GeomFactory.Instance.CreatePolygonGeom(Screen.PhysicsSim2D,
                        Body,
                        part,
                        part.GetCentroid(),
                        0, 0.1f);

                    // The tag lets collision handlers map a geom back to its platform group.
                    geom.Tag = this;
                    geom.CollisionCategories = CollisionCategories;

                    Geoms.Add(geom);
                }
            }

            // Create the 3d model if requested.
            if (Settings.ModelSettings != null)
            {
                Model = (Component3DModel) Settings.ModelSettings.CreateComponent(ParentScreen);
                if (Settings.ModelSettings.ActivateByDefault)
                {
                    Model.Activate(Screen);
                }
            }
        }

        #endregion

        #region Update/Render Methods

        /// <summary>
        /// When activated, we should ensure that any child components are activated too
        /// </summary>
        protected override void OnActivate(Arands.GameState.GameScreen parentScreen)
        {
            // Initialize only builds the body and geoms. They enter the simulation here and leave
            // it in OnDeactivate, so each activation must be paired with a deactivation to avoid
            // adding them twice.
            base.OnActivate(parentScreen);

            // Add these bodies to the simulation.
            Screen.PhysicsSim2D.Add(Body);
            foreach (Geom geom in Geoms)
            {
                Screen.PhysicsSim2D.Add(geom);
            }

            if (Model != null)
            {
                Model.Activate(parentScreen);
            }
        }

        /// <summary>
        /// When deactivated, ensure that our children bodies are also deactivated.
        /// </summary>
        protected override void OnDeactivate()
        {
            // Remove these bodies from the simulation.
            Screen.PhysicsSim2D.Remove(Body);
            foreach (Geom geom in Geoms)
            {
                Screen.PhysicsSim2D.Remove(geom);
            }

            // Deactivate the 3d model component if it existed.
            if (Model != null)
            {                
                Model.Deactivate();
            }

            base.OnDeactivate();            
        }

        #endregion
    }
}
