/// Defines a trigger zone, used to trigger events like level completion
/// or showing a message box.

namespace Throng
{
    using System;
    using Arands.Core;
    using FarseerGames.FarseerPhysics.Dynamics;
    using FarseerGames.FarseerPhysics.Factories;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using FarseerGames.FarseerPhysics.Collisions;

    /// <summary>
    /// Controls the behaviour and display of a trigger.
    /// </summary>
    public class Trigger : Sensor
    {
        /// <summary>
        /// Trigger settings.
        /// </summary>
        public TriggerSettings Settings;

        /// <summary>
        /// Something that flashes while this trigger is active, to prompt
        /// the player to do an action.
        /// </summary>
        private Component2DSprite FlashSprite;

        public Trigger() : base() { }

        #region Initialization Methods

        /// <summary>
        /// Distribute the base component settings across the levels physics system.
        /// </summary>
        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);

            Settings = settings as TriggerSettings;
            // The check tests the incoming settings, not the result of the cast. Settings of the
            // wrong type pass through and leave Settings null.
            if (settings == null)
            {
                throw new ArgumentOutOfRangeException("Needed TriggerSettings.");
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Create a flashing component if we need it.
            if (Settings.FlashImage != null)
            {
                FlashSprite = (Component2DSprite)Settings.FlashImage.CreateComponent(ParentScreen);
                // The sprite is shown only while something is inside the sensor.
                OnEnter = ()=>FlashSprite.Activate(Screen);
                OnExit = ()=>FlashSprite.Deactivate();
            }
        }

        #endregion

        #region Rendering/Logic Methods

        public override void Update()
        {
            base.Update();

            if (SensorActivated)
            {
                // Update the flash.
                if (FlashSprite != null)
                {
                    // The sprite blinks on a 0.5 second cycle, visible for the first 0.25 seconds
                    // of each cycle.
                    FlashSprite.Visible = screen.TotalTimeInLevel % 0.5 < 0.25;
                    
                    // The world position plus offset is projected to screen pixels because the
                    // sprite is drawn in 2D.
                    Vector3 v = Engine.Instance.Camera.Project(new Vector3(geom.Position + Settings.FlashOffset, 0), Matrix.Identity);
                    FlashSprite.Offset = new Vector2(v.X, v.Y);
                }

                foreach (Player player in PlayersInZone)
                {
                    // Any player standing in the zone can fire the trigger, once per press of
                    // ShowInfo.
                    if (Input.ButtonJustDownMapped(player.MapBtn(PlayerInput.ShowInfo)))
                    {
                        switch (Settings.TriggerType)
                        {
                            case TriggerType.MessageBox:
                                // Show the selected message box.
                                Engine.Instance.GameScreens.GetScreen<MessageScreen>(Settings.TriggerArg).Activate();
                                break;
                            case TriggerType.LevelComplete:
                                Engine.Instance.GameScreens.GetScreen<LevelCompleteScreen>().Activate();
                                break;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
