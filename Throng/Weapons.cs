using System;
using Microsoft.Xna.Framework;
using Arands.Core;

namespace Throng
{
    ///A item that can be possessed and used by a player.
    public class Item : ThrongLevelComponent
    {
        /// <summary>
        /// The player that has possession of this item
        /// </summary>
        public Player Holder { get; set; }
        
        /// <summary>
        /// The button for a holder to fire the weapon.
        /// </summary>
        public PlayerInput FireButton { get; set; }
        
        public virtual void Draw ()
        {
        }
    }

    ///Weapon base class
    public class Weapon : Item
    {
        public WeaponSettings Settings;
        public Anim SetWeaponAnim;

        /// <summary>
        /// The amount of ammo for this weapon currently held by the player.
        /// </summary>
        public int Ammo { get; set; }

        /// <summary>
        /// Indicates that the player has decided to fire this weapon.
        /// Implementations may use this to check whether they should attempt
        /// to fire, but may not fire if they have no ammo.
        /// </summary>
        public bool CanFire { get; set; }

        /// <summary>
        /// The id that this instance should use to report statistics of firings.
        /// </summary>
        public int WeaponId { get; set; }

        public override void ApplySettings (ComponentSettings settings)
        {
            //1. Apply parameters from settings
            base.ApplySettings (settings);
            this.Settings = settings as WeaponSettings;
            
            if (this.Settings == null) {
                throw new ArgumentOutOfRangeException ("ApplySettings parameter has incorrect component settings type. "
                + "Needed WeaponSettings, got " + settings.GetType ().Name);
            }
        }
        
        public override void Initialize ()
        {
            base.Initialize ();

            if (!String.IsNullOrEmpty (Settings.AnimName)) {
                this.SetWeaponAnim = Holder.character.Anims.ContainsKey (Settings.AnimName) ? Holder.character.Anims [Settings.AnimName] : null;
            }
        }
    }
    
    ///Bombs are unique weapons in that they remain in the hand until thrown.
    public class BombWeapon : Weapon
    {
        /// <summary>
        /// This hides Weapon.Settings. Both fields are set from the same object in ApplySettings.
        /// </summary>
        public BombWeaponSettings Settings;

        internal ProjectileManager <Bomb> bombManager;

        //How to signalise an impulse; has to be held for n seconds and be about the same direction as Aim/RightStick 
        //as we originally will have released it so the magnitude of the stick will be set to 0
        private Vector2 lastAimDirn;
        internal Bomb holdingBomb;
        private bool fuseLit;
        private float lastRightStickMagnitude;

        public BombWeapon ()
        {
            this.Name = "Bomb";
        }

        public override void ApplySettings (ComponentSettings settings)
        {
            //1. Apply parameters from settings
            base.ApplySettings (settings);
            this.Settings = settings as BombWeaponSettings;
            
            if (this.Settings == null) {
                throw new ArgumentOutOfRangeException ("ApplySettings parameter has incorrect component settings type. "
                + "Needed BombWeaponSettings, got " + settings.GetType ().Name);
            }
        }
        
        public override void Initialize ()
        {
            base.Initialize ();

            FireButton = PlayerInput.ShootA;
            CanFire = false;
            Ammo = Settings.AmmoInitial;

            bombManager = new ProjectileManager <Bomb> ();
            bombManager.WeaponId = WeaponId;
            //We have to use the exact settings of bomb here as probably it will be using MissileProjectileMangerSettings because we are subclassing
            bombManager.ApplySettings (Settings);
            bombManager.Screen = this.Holder.Screen;
            bombManager.Holder = this.Holder;
            bombManager.Initialize ();
        }
        
        public override void Update ()
        {
            if (Holder.IsAlive && CanFire) {
                //Get fresh bomb to hold and put in main position away from player
                if (holdingBomb == null) {
                    // With no ammo left the player is switched to weapon id 0.
                    if (Ammo <= 0) {
                        Holder.SetWeaponId (0);
                        return;
                    }

                    holdingBomb = bombManager.Fetch ();
                    
                    if (holdingBomb != null) {
                        // Each newly fetched bomb starts unlit, so fire must be pressed again
                        // before it can be thrown lit.
                        fuseLit = false; //Need to hold down fire if weapon was not active previously
                
                        holdingBomb.body.ResetDynamics ();
                        holdingBomb.body.Position = Holder.AttachPosSecondary;
                        holdingBomb.body.Rotation = MathHelper.PiOver2; //Approximate position away from the player
                        holdingBomb.Position = new Vector3 (Holder.AttachPosSecondary, 0); 
                        holdingBomb.Rotation = new Vector3 (0, 0, MathHelper.PiOver2); //Alignment has to be correct so collidables don't screw it up
                        
                        holdingBomb.Activate (Holder.Screen);                
                    }
                    
                }
                
                //On stick release, light fuse and let stuff decide if throwing is going to happen (not initialized/being thrown)
                if (holdingBomb != null && //Got one ready
                    //Impulse requires both button release on wp then d-pad to point away from player

                    TouchTwinStick.UsingRightStick && //Release right analog stick

                    lastRightStickMagnitude <= 0 && //Gap was just now
                    TouchTwinStick.rightStickMagnitude > 0) {

                    Ammo--;
                    Holder.Stats.AllWeapons.BulletsFired++;
                    Holder.Stats.Weapons [WeaponId].BulletsFired++;

                    if (!String.IsNullOrEmpty (holdingBomb.Settings.LoopingSound)) {
                        holdingBomb.LoopingCue = Engine.Instance.Audio.Play (holdingBomb.Settings.LoopingSound, true);
                    }
                    holdingBomb.LightFuse (holdingBomb.Settings.FuseTime);
                    fuseLit = true;
                }
            }
            
            if (holdingBomb != null) {
                // A held bomb that explodes in the hand is just dropped from the reference.
                if (holdingBomb.Exploded) { //Allow this to explode on it's own if so inclined
                    holdingBomb = null;
                }
                //Moments after player releases control of the BombWeapon, throw it if the player is alive and the fuse was lit
                else if (!CanFire || !Holder.IsAlive) { //Throw it!
		            if (fuseLit) {
			            holdingBomb.Throw (Holder.currentMoveDirn * Settings.FireImpulse * 0.5f); //Player still alive, lets see what happens them)
		            } else {
			            holdingBomb.Deactivate ();
		            }
                    holdingBomb = null;
                } else { //Fire button still active, controlling attached position
                    holdingBomb.body.Position = Holder.AttachPosSecondary;
                    
                    //Prime and timer is lit and we are not using the right stick, move the bomb along with the player while fuse is in effect
                    //or player has died (to let it fade out)
                    if (fuseLit && TouchTwinStick.UsingRightStick == false || !Holder.IsAlive) {
                        //Test for how much to move the player along the last aiming direction
                        if (Holder.currentMoveDirn.LengthSquared () > 0.01f) {
                            // Only the part of the player's velocity along the last aim direction
                            // is passed on. Example: moving at 90° to the aim gives a dot of 0, so
                            // no carry-over, and a negative dot is clamped to 0.
                            float velCorrection = Math.Max (0, Vector2.Dot (Holder.currentMoveDirn, lastAimDirn));
                            holdingBomb.body.LinearVelocity = Holder.Velocity * velCorrection;
                        } else {
                            holdingBomb.body.LinearVelocity = Vector2.Zero;
                        }

                        //Allow throwing via any input based on last detected stick detection
                        if (lastAimDirn == Vector2.Zero && Holder.currentMoveDirn != Vector2.Zero) {
                            holdingBomb.Throw (Holder.currentMoveDirn * Settings.FireImpulse);
                        } else {
                            holdingBomb.Throw (lastAimDirn * Settings.FireImpulse);
                        }
                        bombManager.FireDelay = bombManager.Settings.FireInterval; //No matter what happens, restart firing delay countdown
                        holdingBomb = null;
                    }
                }
            }
            
            // Stored after the checks above so the next frame can spot the rising edge and the
            // release direction.
            lastRightStickMagnitude = TouchTwinStick.rightStickMagnitude;
            lastAimDirn = Holder.currentAimDirn;
            
            bombManager.Update ();
        }
    }
}
