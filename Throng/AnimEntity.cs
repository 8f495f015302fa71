/// An arbitrary non-interactive entity with an animation character. Draws in 3 dimensions.

namespace Throng
{
    using Arands.Core;
    using FarseerGames.FarseerPhysics.Collisions;
    using Microsoft.Xna.Framework;
    using Arands.Physics;

    /// <summary>
    /// A level entity that plays a character animation. It may drive its bones from physics bodies
    /// when the character defines physics settings.
    /// </summary>
    public class AnimEntity : ThrongQuadAnimComponent
    {
        public AnimEntitySettings Settings;
        public PhysicsObject PhysicsObject;

        #region Initialization

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            Settings = settings as AnimEntitySettings;
            // This must run after the cast. Settings of the wrong type would make Settings null
            // and throw here.
            DrawCullingEnabled = Settings.DrawCullingEnabled;
        }

        #endregion

        #region Command Handling

        public override void HandleCommand(ComponentCommand command)
        {
            if (command.CommandTypeCustom == (int)CustomCommandType.PlayAnim)
            {
                // PlayAnim commands carry an object array whose first item is the animation name.
                // An unknown name is ignored.
                string animName = ((object[])command.args)[0] as string;

                Anim anim;
                if (character.Anims.TryGetValue(animName, out anim))
                {
                    character.CurrentAnim = anim;
                    anim.Play();
                }
            }
            else
            {
                base.HandleCommand(command);
            }
        }

        #endregion

        #region Initialization Methods

        /// <summary>
        /// Called to initialize the environment.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Position = Settings.Position;

            // Start the character thinking.
            character = Engine.Instance.Content.LoadFromData<Character>(Settings.CharacterFile);
            character.ContentPath = Settings.CharacterFile;
            character.Initialize();
            RegisterTextures();

            // Set the idle animation!
            if (character.Anims.ContainsKey("Idle"))
            {
                character.CurrentAnim = character.Anims["Idle"];
                character.CurrentAnim.Play();
            }

            // Matrices are allocated per bone so that transforms can be copied out each frame.
            if (character != null)
            {
                AbsoluteTransforms = new Matrix[character.Bones.Count];
            }

            // Hookup the physics.
            if (PhysicsObject == null && character != null && character.PhysicsSettings != null)
            {
                // With an identity world matrix the absolute bone transforms are relative to the
                // entity, so they can serve as body offsets.
                character.MatrixWorld = Matrix.Identity;
                character.CopyAbsoluteTransformsTo(character.AbsoluteTransforms);

                // First pass, update the physics objects to match their bone offsets temporarily.
                // This shifts the polygon (which we use to calc Centroid) relative to body centroid.
                // Meaning we can get geom offsets after.
                foreach (PhysicsElementSettings element in character.PhysicsSettings.Elements)
                {
                    CharacterBone bone = character.Bones[element.IdTag];
                    element.Body.Offset = character.AbsoluteTransforms[bone.Index].Translation.AsVec2();

                    // Unfortunately, Geom.ContactPosition is broken, so we can't use that at all.
                    // Instead we'll do a little fix here. Calculate the centroid of the object relative to
                    // the body offset + geom polygon offset.
                    foreach (GeomContent gc in element.Geoms)
                    {
                        Vertices verts = new Vertices(gc.Verts);
                        // Each geom offset becomes its polygon centroid relative to the body
                        // offset. For example, a centroid at (3,1) with a body offset of (2,0)
                        // gives (1,0).
                        gc.Offset = verts.GetCentroid() - element.Body.Offset;
                    }
                }

                // The bodies are created at the entity's X and Y. Z is dropped.
                PhysicsObject = character.PhysicsSettings.CreateObject(new Vector2(Position.X, Position.Y));
                PhysicsObject.Tag = this;                
            }
        }

        #endregion

        #region Overrides

        protected override void OnActivate(Arands.GameState.GameScreen parentScreen)
        {
            base.OnActivate(parentScreen);
            
            // Reactivate the physics, and override the bone transforms.
            if (PhysicsObject != null)
            {
                PhysicsObject.AddTo(this.screen.PhysicsSim2D);
                
                foreach (PhysicsElement element in PhysicsObject.Elements)
                {
                    // Elements with a negative IdTag have no bone, so they get no transform
                    // override.
                    if (!element.Enabled || element.IdTag < 0)
                    {
                        continue;
                    }

                    CharacterBone bone = character.Bones[element.IdTag];
                    // From here on the bone takes its pose from the physics body instead of the
                    // animation.
                    bone.TransformOverride = element.Body.GetBodyMatrix;
                }
            }

            // Set the idle animation!
            if (character.Anims.ContainsKey("Idle"))
            {
                character.CurrentAnim = character.Anims["Idle"];
                character.CurrentAnim.Play();
            }
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            // Hide the physics, and clear bone transform overrides.
            if (PhysicsObject != null)
            {
                // Deactivate the physics object.
                PhysicsObject.RemoveFrom(this.screen.PhysicsSim2D);

                // Clear the physics overrides.
                foreach (PhysicsElement element in PhysicsObject.Elements)
                {
                    // As in OnActivate, elements with a negative IdTag have no bone.
                    if (!element.Enabled || element.IdTag < 0)
                    {
                        continue;
                    }

                    CharacterBone bone = character.Bones[element.IdTag];
                    bone.TransformOverride = null;
                }
            }
        }

        public override void Update()
        {
            base.Update();

            character.Update();
        }

        #endregion
    }
}
