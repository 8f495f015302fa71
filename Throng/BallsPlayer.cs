/*
 * Runs one player character: it turns gamepad, or keyboard and mouse, input into move and aim
 * directions, poses the skeleton's bones from them, and each frame applies thrust, drives jetpack
 * particles and sound, counts down speed and shield pickups, and caps speed. UpdateControls writes
 * currentMoveDirn, currentMoveAmount, currentAimDirn and facingLeft, and UpdateStates reads them,
 * then saves facingLeftLast and upnessLast for the next frame. Draw caches each bone's absolute
 * transform, and JetPos and AttachPosSecondary read that cache. Kill disables the body, and
 * OnDeactivate moves the player to the dead list. In deathmatch it can also send a tracker
 * particle to the next spawn, and ParticlesArrived then respawns the player through Respawn.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Collisions;
using Arands.Core;
using Arands.GameState;
using Arands.Fsm;

namespace Throng {
    public sealed class BallsPlayer : Player {

		/// <summary>
		/// Shoulder-to-hand offset carried through the arm bone's absolute transform. It uses the
		/// transforms cached by the most recent Draw, so it lags the current pose by up to one
		/// frame.
		/// </summary>
		public override Vector2 AttachPosSecondary
		{
			get
			{
				return Vector2.Transform(ShoulderToHandOffset, AbsoluteTransforms[boneArm.Index]);
			}
		}

		/// <summary>
		/// Adds the weapon bone's offset to the player position directly. Bone rotation is not
		/// applied.
		/// </summary>
		public override Vector2 AttachPos
		{
			get
			{
				return new Vector2(Position.X + boneWeapon.Offset.X, Position.Y + boneWeapon.Offset.Y);
			}
		}

		#region Specials
		/// <summary>
		/// Set together with specialSpeedTime so the rocket-on and rocket-off animations play only
		/// on a change of state, not on every write.
		/// </summary>
		bool specialSpeedEnabled = false;
		public float SpecialSpeedTime
		{
			get
			{
				return specialSpeedTime;
			}
			// Writing a positive time turns the speed special on. Writing zero or less turns it
			// off. The animation switches only when the enabled flag actually changes.
			set
			{
				specialSpeedTime = value;

				if (specialSpeedTime > 0)
				{
					if (!specialSpeedEnabled)
					{
						specialSpeedEnabled = true;
						SwitchAnimTo(animRocketOn);
					}
				}
				else
				{
					if (specialSpeedEnabled)
					{
						specialSpeedEnabled = false;
						SwitchAnimTo(animRocketOff);
					}
				}
			}
		}
		/// <summary>
		/// Multiplies the maximum speed in UpdateStates while the speed special is active. For
		/// example, a max speed of 10 becomes 14.
		/// </summary>
		private float speedFactor = 1.4f;
		float specialSpeedTime = 0;

		bool specialShieldEnabled = false;
		/// <summary>
		/// Works like SpecialSpeedTime, but for the shield. While the shield is enabled,
		/// IsInvulnerable is true and DoDamage refuses all damage.
		/// </summary>
		public float SpecialShieldTime
		{
			get
			{
				return specialShieldTime;
			}
			set
			{
				specialShieldTime = value;

				if (specialShieldTime > 0)
				{
					if (!specialShieldEnabled)
					{
						specialShieldEnabled = true;
						SwitchAnimTo(animHelmetOn);
					}
				}
				else
				{
					if (specialShieldEnabled)
					{
						specialShieldEnabled = false;
						SwitchAnimTo(animHelmetOff);
					}
				}
			}
		}
		float specialShieldTime = 0;

		/// <summary>
		/// Jetpack nozzle position: jetOffset carried through the body bone's cached transform.
		/// Emitters and respawn use it to place smoke and fire.
		/// </summary>
		public Vector2 JetPos
		{
			get
			{
				return Vector2.Transform(jetOffset, AbsoluteTransforms[boneBody.Index]);
			}
		}
		#endregion

		#region Controls
		public Vector2 SpawnPos = Vector2.Zero;

		/// <summary>
		/// The Last copies hold the previous frame's values. UpdateControls copies them over before
		/// it reads new input.
		/// </summary>
		Vector2 targetAimDirn = Vector2.Zero;
        Vector2 targetAimDirnLast = Vector2.Zero;
        Vector2 targetMoveDirn = Vector2.Zero;
        Vector2 targetMoveDirnLast = Vector2.Zero;
		/// <summary>
		/// Gun angle in radians, produced from currentAimDirn by VectorUtils.GetRotationAngle. The
		/// starting value is a quarter turn below zero.
		/// </summary>
		internal float gunAim = -(float)Math.PI / 2;

		/// <summary>
		/// Scales the current gun's FireDelay into extra hand pull-back, so the hand kicks back
		/// after each shot.
		/// </summary>
		protected float weaponKickFactor = 0.25f;

		/// <summary>
		/// Bomb held during the previous UpdateControls. If this was set and the weapon now holds
		/// none, a throw has just happened.
		/// </summary>
		Bomb holdingBombLast;
		/// <summary>
		/// throwTimer counts down from 0.5 seconds after a throw. During that time the arm angle is
		/// throwTarget scaled by the time left.
		/// </summary>
		float throwTimer;
		float throwTarget;
		bool isTaunting;
		/// <summary>
		/// Upness from the previous UpdateStates. The thrust sound starts only on the frame upness
		/// rises to 0.2 or more from below 0.2.
		/// </summary>
		float upnessLast;
		
        #endregion

        #region Physics
		#endregion

		#region Decoration
		CharacterBone boneBody;
        CharacterBone boneArm;
        CharacterBone boneEye1;
        CharacterBone boneEye2;
		CharacterBone boneRocket;
		CharacterBone boneHelmet;
		Anim animRocketOn;
		Anim animRocketOff;
		Anim animHelmetOn;
		Anim animHelmetOff;
		Anim animHit;
		Anim animHappy;
		Anim animWin;
		Anim animIdle;
		Anim animIdleFace;
		Anim animTalk;
		Anim animGritTeeth;
		Anim animHappyShort;
		Anim animDie;
		Anim animLimbo;

        string[] tauntSoundHappy = new string[4];
        string tauntSoundAngry;
        string tauntSoundTalk;
        string tauntSoundHurt;
        string dieSound;

		/// <summary>
		/// Offset in body bone space from the body origin to the jetpack nozzle.
		/// </summary>
		Vector2 jetOffset = new Vector2(-0.3f, -0.75f);
        public Vector2 ShoulderToHandOffset = new Vector2(0.45f, -0.7f);

		/// <summary>
		/// mouseOffset is the cursor position relative to the player's projected screen position,
		/// with up as positive Y, and kept within 150 pixels. screenPos is that projection, kept
		/// for the next frame.
		/// </summary>
		Vector2 mouseOffset;
		Vector3 screenPos;
        /// <summary>
        /// Running total of sub-pixel screen drift of the player. Whole pixels are moved into
        /// mouseOffset so the cursor keeps pace with the player.
        /// </summary>
        Vector2 screenMouseErrorTotal;

		internal bool facingLeft;
        internal bool facingLeftLast;

		ComponentParticleEmitter emitJetSmoke;
		ComponentParticleEmitter emitRocketFire;
		ComponentParticleEmitter emitDistortion;
		/// <summary>
		/// Base emit rates read from the emitter settings in Initialize. UpdateStates scales these
		/// by thrust instead of overwriting them.
		/// </summary>
		float emitRateJet = 1;
		float emitRateFire = 1;
		float emitRateDistort = 1;

		#endregion

		#region Audio
		Cue ThrustSound;
		Cue TauntSound;
		#endregion

		#region Gameplay
		/// <summary>
		/// Time in level of the last respawn. Draw uses it to limit the invulnerability blink to
		/// the first 3 seconds after respawning.
		/// </summary>
		double lastRespawnTime = 0;
		/// <summary>
		/// Spawn position chosen in OnDeactivate. ParticlesArrived, or the immediate fallback,
		/// respawns the player here.
		/// </summary>
		Vector2 nextSpawn = Vector2.Zero;
		#endregion

		public HitSprite hitSprite;

		public bool hasMoved;

		/// <summary>
		/// True while the post-hit or post-respawn timer runs, or while the shield special is on.
		/// </summary>
		public bool IsInvulnerable
		{
			get
			{
				return timeLeftInvulnerable > 0 || specialShieldEnabled;
			}
		}

		public bool IsPlayerLocal = true;

		public bool IsLocal
		{
			get
			{
				return IsPlayerLocal;
			}
		}

		public BallsPlayer()
			: base()
		{
			drawType = DrawType.Opaque2D;
		}

		#region Callbacks
		/// <summary>
		/// Sets the special's timer and fields directly, not through the property setters. The
		/// thrust loop sound is started here for the speed boost. A second pickup of the same kind
		/// while already active only resets the remaining time.
		/// </summary>
		public void HandlePickup(PickupType pickup, float amount)
		{
			switch (pickup)
			{
				case PickupType.ThrusterBoost:
					specialSpeedTime = amount;
					if (!specialSpeedEnabled)
					{
						specialSpeedEnabled = true;
						// Any loop already playing, such as the ordinary jet sound, is stopped
						// first so two thrust loops never overlap.
						if (ThrustSound != null && ThrustSound.IsPlaying)
						{
							ThrustSound.Stop(AudioStopOptions.Immediate);
						}
						ThrustSound = Engine.Instance.Audio.Play(Settings.RocketSound, true);
						Engine.Instance.Audio.Play(Settings.RocketSoundStart);
						if (animRocketOn != null)
						{
							SwitchAnimTo(animRocketOn);
						}
					}
					break;
				case PickupType.Shield:
					specialShieldTime = amount;
					if (!specialShieldEnabled)
					{
						specialShieldEnabled = true;
						SwitchAnimTo(animHelmetOn);
					}
					break;
			}
		}

		/// <summary>
		/// Plays a happy taunt when the kill batch has at least one major kill or at least five
		/// minor kills. The sound is picked at random from the four shared happy taunts.
		/// </summary>
		protected override void OnKillsApplied()
		{
			if (isAlive)
			{
				if (killTracker.KillsMajor > 0 || killTracker.KillsMinor > 4)
				{
					SwitchAnimTo(animHappy);
					Engine.Instance.Audio.Play(tauntSoundHappy[screen.Rand.Next(4)]);
				}
			}

			// In deathmatch, major kills in one batch are reported to the HUD, and the largest
			// batch so far is kept as MaxCombo.
			if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
			{
				if (killTracker.KillsMajor > 0)
				{
					screen.Hud.RegisterDeathMatchKills(this, killTracker.KillsMajor);
					Stats.MaxCombo = Math.Max(Stats.MaxCombo, killTracker.KillsMajor);
				}
			}

			base.OnKillsApplied();
		}

		public void WinRound()
		{
			Stats.RoundWins++;
			SwitchAnimTo(animWin);
		}
		#endregion

		#region Init
		public override void Initialize()
		{				
			// Hide until activated in GameplayScreen.
            drawType = DrawType.Hidden;

            // base.Initialize must run first, because the character, its bones and its anims used
            // below come from it.
            base.Initialize();

			hitSprite = new HitSprite();
			hitSprite.Screen = Screen;
			hitSprite.Initialize();

			// Each emitter's configured EmitRate is saved as the full-thrust rate before
			// UpdateStates starts scaling it.
			emitJetSmoke = new ParticleEmitterSettings("Particles/JetpackThrust").CreateComponent(ParentScreen) as ComponentParticleEmitter;
			emitJetSmoke.Initialize();
			emitRateJet = emitJetSmoke.emitter.EmitRate;
			
			emitRocketFire = new ParticleEmitterSettings("Particles/JetpackFire").CreateComponent(ParentScreen) as ComponentParticleEmitter;
			emitRocketFire.Initialize();
			emitRateFire = emitRocketFire.emitter.EmitRate;
			
			// Recolours the character in the default profile's colour before the anims are looked
			// up. Tint keys are rewritten in place.
			UpdateCharacterColour(GameSettings.Instance.Status.GetDefaultProfile().Colour);

			// init animations
			boneBody = character.FindBone("Body");
			boneWeapon = character.FindBone("WeaponArm");
            boneArm = character.FindBone("Arm");
			boneEye1 = character.FindBone("Eye1");
            boneEye2 = character.FindBone("Eye2");
			boneRocket = character.FindBone("Jetpack");
			boneHelmet = character.FindBone("Helmet");

			// Anims missing from the character come out null, not throwing. Each SwitchAnimTo call
			// then receives null for that anim.
			animRocketOn = character.Anims.ContainsKey("RocketOn") ? character.Anims["RocketOn"] : null;
            animRocketOff = character.Anims.ContainsKey("RocketOff") ? character.Anims["RocketOff"] : null;
            animHelmetOn = character.Anims.ContainsKey("HelmetOn") ? character.Anims["HelmetOn"] : null;
            animHelmetOff = character.Anims.ContainsKey("HelmetOff") ? character.Anims["HelmetOff"] : null;
            animHit = character.Anims.ContainsKey("Hit") ? character.Anims["Hit"] : null;
            animHappy = character.Anims.ContainsKey("Happy") ? character.Anims["Happy"] : null;
            animWin = character.Anims.ContainsKey("HappyWin") ? character.Anims["HappyWin"] : null;
            animIdle = character.Anims.ContainsKey("Idle") ? character.Anims["Idle"] : null;
            animIdleFace = character.Anims.ContainsKey("IdleFace") ? character.Anims["IdleFace"] : null;
            animTalk = character.Anims.ContainsKey("Talk") ? character.Anims["Talk"] : null;
            animGritTeeth = character.Anims.ContainsKey("GritTeeth") ? character.Anims["GritTeeth"] : null;
            animHappyShort = character.Anims.ContainsKey("HappyShort") ? character.Anims["HappyShort"] : null;
            animDie = character.Anims.ContainsKey("Die") ? character.Anims["Die"] : null;
			animLimbo = character.Anims.ContainsKey("Dead") ? character.Anims["Dead"] : null;

			// taunt sounds
			for (int i = 0; i < 4; ++i)
			{
				// Builds happy taunt names with suffixes 1 to 4, shared by all players. Taunt2
				// picks one by PlayerNumber.
				tauntSoundHappy[i] = "taunt_h_" + (i + 1).ToString();
			}

			// The other sound names take PlayerNumber plus one as a suffix. For example, player 0
			// uses "taunt_a_1" and "die_1".
			string suffix = (PlayerNumber + 1).ToString();
			tauntSoundAngry = "taunt_a_" + suffix;
			tauntSoundTalk = "taunt_t_" + suffix;

            dieSound = "die_" + suffix;

			// Player number 3 takes the hurt sound with suffix 3, not 4. Every other player
			// follows the PlayerNumber plus one rule.
			if (PlayerNumber == 3)
			{
				tauntSoundHurt = "player_damage_3";
			}
			else
			{
				tauntSoundHurt = "player_damage_" + suffix;
			}

			animIdle.Time = 0;

			if (boneWeapon != null)
			{
				initWeaponPivot = boneWeapon.Pivot;
				// Disables the idle animation's rotation channel on the weapon bone, so the aim
				// rotation set in UpdateControls is not overwritten by the animation.
				animIdle.GetChannel<AnimationChannelRotation>(boneWeapon).IsDisabled = true;
			}

			lastRespawnTime = 0;
			// Starts at full hit points from the settings.
			HitPoints = Settings.GetHitPointsMax();
		}

		protected override void OnActivate(GameScreen parentScreen)
		{
			base.OnActivate(parentScreen);

			// Makes the player visible, alive and physically active again after being hidden by
			// Initialize.
			drawType = DrawType.Opaque2D;
			isAlive = true;
			bodyBody.Enabled = true;

			// All emitters start at the nozzle. Smoke starts emitting with an upward additional
			// velocity. Fire and distortion stay off until thrust is applied.
			var jetPos3 = new Vector3(JetPos, 0);
			emitJetSmoke.Position = jetPos3;
			emitJetSmoke.ResetSystem();
			emitJetSmoke.Activate(parentScreen);
			emitJetSmoke.EnableEmitter(true);
			emitJetSmoke.emitter.AdditionalVelocity = new Vector3(0, 1, 0);

			if (emitDistortion != null)
			{
				emitDistortion.Position = jetPos3;				
				emitDistortion.ResetSystem();
				emitDistortion.Activate(null);
				emitDistortion.EnableEmitter(false);
				emitDistortion.emitter.AdditionalVelocity = new Vector3(0, 1, 0);
				// The distortion emitter is activated with no screen. It is registered as a
				// distorter on the level screen.
				screen.AddParticleDistorter(emitDistortion);
			}

			emitRocketFire.Position = jetPos3;
			emitRocketFire.ResetSystem();
			emitRocketFire.Activate(parentScreen);
			emitRocketFire.EnableEmitter(false);
			
			SwitchAnimTo(animIdle);
		}

		/// <summary>
		/// Turns off alive, physics and effects at once. The die animation's duration is passed to
		/// Deactivate, and the die animation starts right after.
		/// </summary>
		public override void Kill()
		{
			isAlive = false;
			bodyBody.Enabled = false;
			Stats.Deaths++;
			var controllerIndex = GameSettings.Instance.Players[PlayerNumber].ControllerIndex;
			// Only controller indices 0 to 3 have a vibration slot. Other indices, such as
			// keyboard players, get no rumble.
			if (controllerIndex < 4)
			{
				Input.PadVibrate[controllerIndex] = 1;
			}
			base.Deactivate(animDie.Duration);
			SwitchAnimTo(animDie);

			emitJetSmoke.Deactivate();
			emitRocketFire.Deactivate();

			if (emitDistortion != null)
			{
				emitDistortion.Deactivate();
			}

			Engine.Instance.Audio.Play(dieSound);
			if (ThrustSound != null && ThrustSound.IsPlaying)
			{
				ThrustSound.Stop(AudioStopOptions.Immediate);
			}
			
			// A bomb still held at death is deactivated so it doesn't stay attached to a dead
			// player.
			var gun = CurrentWeapon as BombWeapon;
			if ((gun != null) && (gun.holdingBomb != null))
			{
				gun.holdingBomb.Deactivate();
			}
		}

		/// <summary>
		/// Respawns at the fixed SpawnPos with the given hit points.
		/// </summary>
		public void Respawn(float hp)
		{
			Respawn(SpawnPos, hp);
		}

		/// <summary>
		/// Restores a dead or deactivated player at the given position. Hit points are capped at
		/// the maximum, so passing 9999 gives full health. Specials are cleared directly, without
		/// their off animations. The first weapon is selected, and every weapon is refilled to its
		/// initial ammo.
		/// </summary>
		public void Respawn(Vector2 position, float hp)
		{
			lastRespawnTime = screen.TotalTimeInLevel;
			HitPoints = Math.Min(Settings.GetHitPointsMax(), hp);
			specialShieldEnabled = false;
			specialSpeedEnabled = false;
			holdingBombLast = null;
			
			var gun = CurrentWeapon as BombWeapon;
			if (gun != null)
			{
				gun.holdingBomb = null;
			}

			SetWeaponId(0);
			foreach (var weap in Weapons)
			{
				weap.Ammo = weap.Settings.AmmoInitial;
			}

			isAlive = true;

			// Entity position and physics body position are both set, and velocity is zeroed, so
			// the body doesn't keep momentum from before death.
			Position = new Vector3(position, 0);
			bodyBody.Position = position;
			bodyBody.LinearVelocity = Vector2.Zero;
			bodyBody.Enabled = true;

			geomBody.RestitutionCoefficient = 0.3f;
			
			SwitchAnimTo(animIdle);
			
			geomBody.RestitutionCoefficient = 0.3f;

			// Kill deactivated the emitters, so they are reactivated here, then snapped to the
			// nozzle so no particles trail from the death position.
			if (!emitJetSmoke.IsActivated)
			{
				emitJetSmoke.Activate(Screen);
			}

			if (!emitRocketFire.IsActivated)
			{
				emitRocketFire.Activate(Screen);
			}

			if (emitDistortion != null && !emitDistortion.IsActivated)
			{
				emitDistortion.Activate(Screen);
			}
			
			var jetPos3 = new Vector3(JetPos, 0);
			emitJetSmoke.emitter.ResetPosition(jetPos3);
			emitRocketFire.emitter.ResetPosition(jetPos3);
			if (emitDistortion != null)
			{
				emitDistortion.emitter.ResetPosition(jetPos3);
			}

			// Moves the player from the dead list back to the live list, avoiding a duplicate
			// entry. The player is activated only when it is not already a component of the
			// screen.
			screen.DeadPlayers.Remove(this);
			if (!screen.Players.Contains(this))
			{
				screen.Players.Add(this);
			}

			if (!screen.Components.Contains(this))
			{
				base.Activate(Screen);
			}
		}

		/// <summary>
		/// In deathmatch, apart from the rounds scenario, death sends a tracker particle to
		/// the next spawn point, and ParticlesArrived respawns the player there.
		/// </summary>
		protected override void OnDeactivate()
		{
			// Outside deathmatch, and in the Rounds scenario, only the base deactivation runs, and
			// the player waits in DeadPlayers for an outside Respawn.
			if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
			{
				if (GameSettings.Instance.DeathMatchScenario == DeathMatchScenarioType.Rounds)
				{
					base.OnDeactivate();
				}
				else
				{
					var pos = new Vector3(bodyBody.position, 0);
					// Picks the best spawn. A tracker particle then flies from the death position
					// to it, and its Deactivated callback is ParticlesArrived.
					int spawnId = screen.GetBestRespawnId();
					nextSpawn = screen.LevelSettings.PlayerSpawns[spawnId].Position;
					var ent = screen.SpawnParticles(ParticleType.ParticleTracker, pos, Vector2.Zero, 0);
					if (ent is TrackingParticleEmitter)
					{
						TrackingParticleEmitter tracker = ent as TrackingParticleEmitter;
						
						tracker.system.Settings.MinColor = GetPlayerColour();
						// The colour range goes from the player's colour to a mostly white tint:
						// Lerp at 0.2 gives 80% white and 20% player colour.
						tracker.system.Settings.MaxColor = Color.Lerp(Color.White, tracker.system.Settings.MinColor, 0.2f);
						
						tracker.system.ApplyParticleSettings();
						tracker.TrackRate = 35;
						tracker.Target = null;
						tracker.TargetPos = new Vector3(nextSpawn, 0);
						tracker.Deactivated = ParticlesArrived;
						// Marks the spawn as a visible point until 4 seconds from now.
						screen.VisiblePoints.Add(new LevelScreen.VisiblePoint(nextSpawn, screen.TotalTimeInLevel + 4));
						base.OnDeactivate();
					}
					else
					{
						// If the spawned entity is not a tracker, the player respawns at once with
						// 2 seconds of invulnerability. The early return keeps the player out of
						// DeadPlayers.
						Respawn(nextSpawn, settings.GetHitPointsMax());
						timeLeftInvulnerable = 2f;
						return;
					}
				}
			}
			else
			{
				base.OnDeactivate();
			}

			// Reached in every path except the immediate respawn. The player leaves the live list
			// until Respawn puts it back.
			screen.DeadPlayers.Add(this);
			screen.Players.Remove(this);
		}

		/// <summary>
		/// Tracker arrival callback. Nothing happens while the screen is in its Starting state.
		/// Otherwise a warp distortion plays at the spawn, then the player respawns at full health
		/// with 2 seconds of invulnerability.
		/// </summary>
		void ParticlesArrived(Component particles)
		{
			// This local shadows the screen field, so this.screen is used below for the field.
			var screen = Screen as PlayingScreen;
			if (screen.CurrentState != PlayingScreenState.Starting)
			{
				this.screen.ActivateWarpDistortion(new Vector3(nextSpawn, 0), new Vector2(3), 1, false);
				Respawn(nextSpawn, settings.GetHitPointsMax());
				timeLeftInvulnerable = 2f;
			}
		}		

		protected override void InitPhysics()
		{
			// Takes the current playerCollisionGroup value and then advances it. Every geom of
			// this player shares that group.
			CollisionGroup = playerCollisionGroup;
			playerCollisionGroup++;

			var geoms = PhysicsObject.Elements[0].Geoms;

			foreach (var geom in geoms)
			{
				geom.CollisionGroup = CollisionGroup;
				// Player geoms are category Cat2. The set of categories they collide with depends
				// on whether the mode is deathmatch.
				geom.CollisionCategories = CollisionCategory.Cat2;
				geom.CollidesWith = GameSettings.Instance.Mode == ThrongGameMode.DeathMatch
					? CollisionCategory.Cat1 | CollisionCategory.Cat2 | CollisionCategory.Cat3 | CollisionCategory.Cat4
					: CollisionCategory.Cat1 | CollisionCategory.Cat2 | CollisionCategory.Cat4 | CollisionCategory.Cat5;

				geom.Tag = this;
				// Every geom reports contacts to BallsPlayerCollisionEvent. The player is stored
				// in both geom and body Tag so collision code can find it.
				geom.OnCollision = BallsPlayerCollisionEvent;
			}
				
			bodyBody = PhysicsObject.Elements[0].Body;
			geomBody = PhysicsObject.Elements[0].Geoms[0];
			bodyBody.Tag = this;

			// Small quadratic drag as a starting value. StateFloat replaces the coefficient every
			// update, depending on whether the player is moving.
			var PLAYER_DRAG = 0.0001f;
			bodyBody.LinearDragCoefficient = PLAYER_DRAG;
			bodyBody.IsQuadraticDragEnabled = true;

			bodyBody.Position = new Vector2(Position.X, Position.Y);
			bodyBody.Enabled = true;
 		}

		protected override void InitStateMachine()
		{
			// StateBallsGlobal is the default state. The three added states follow, and the
			// machine starts at state index 0. In this class only StateFloat overrides Update.
			StateMachine = new FSMachine();

			StateMachine.DefaultState = new StateBallsGlobal(this);

			StateMachine.AddState(new StateFloat(this));
			StateMachine.AddState(new StateShoot(this));
			StateMachine.AddState(new StateIdle(this));

			StateMachine.Initialize();
			StateMachine.SetState(0);
		}
		#endregion

		#region Input
        /// <summary>
        /// Reads input into move and aim, then poses the weapon, arm, body and eye bones. While
        /// dead, the body is only straightened.
        /// </summary>
        protected override void UpdateControls()
		{			
			if (!isAlive)
			{
				boneBody.Rotation = 0;
				return;
			}

			targetMoveDirnLast = targetMoveDirn;
			targetAimDirnLast = targetAimDirn;

			// Controller indices below 8 read the gamepad thumbsticks. Any other index reads
			// keyboard keys and the mouse.
			if (ControllerIndex < 8)
			{
				targetMoveDirn = Input.PadThumbStickLeft(ControllerIndex);
				float mag = targetMoveDirn.Length();
				// Once moving has begun, hasMoved keeps the stick path active even for small
				// magnitudes.
				if (TouchTwinStick.UsingLeftStick && (hasMoved || mag > 0.1f))
				{
					hasMoved = true;
					// Removes a dead zone and caps the amount at 1. For example, a stick magnitude
					// of 0.6 gives 0.489, and 0.1 gives a negative value that leaves the move
					// unchanged.
					float moveAmt = Math.Min(1, mag - 0.11111111f);
					if (moveAmt > 0)
					{
						currentMoveAmount = moveAmt;
						currentMoveDirn = Vector2.Normalize(targetMoveDirn);
					}
				}
				else
				{
					hasMoved = false;
					targetMoveDirn = Vector2.Zero;
					currentMoveDirn = Vector2.Zero;
					currentMoveAmount = 0;
				}

				targetAimDirn = Input.PadThumbStickRight(ControllerIndex);

				// Below a squared length of 0.03, which is about 0.17 of full tilt, the stick
				// counts as released. The aim then follows the move direction while the player is
				// moving.
				if (targetAimDirn.LengthSquared() > 0.03f)
				{
					currentAimDirn = Vector2.Normalize(targetAimDirn);
					currentAimAmount = 1;
				}
				else
				{
					targetAimDirn = Vector2.Zero;
					currentAimAmount = 0;
					if (currentMoveAmount != 0)
					{
						currentAimDirn = currentMoveDirn;
					}
				}
			}
			else
			{
				if (moveKeys != null)
				{
					// moveKeys are ordered left, right, up, down. Up sets Y to +1. When both keys
					// on an axis are down, the first one wins.
					targetMoveDirn = Vector2.Zero;

					if (Input.KeyDown(moveKeys[0]))
					{
						targetMoveDirn.X = -1;
					}
					else if (Input.KeyDown(moveKeys[1]))
					{
						targetMoveDirn.X = 1;
					}
					
					if (Input.KeyDown(moveKeys[2]))
					{
						targetMoveDirn.Y = 1;
					}
					else if (Input.KeyDown(moveKeys[3]))
					{
						targetMoveDirn.Y = -1;
					}

					// When the horizontal key reverses, the current X is mirrored at once, so
					// turning left or right snaps instead of sweeping through vertical.
					if ((targetMoveDirn.X != 0) && (Math.Sign(currentMoveDirn.X) != Math.Sign(targetMoveDirn.X)))
					{
						currentMoveDirn.X = -currentMoveDirn.X;
					}

					if (targetMoveDirn != Vector2.Zero)
					{
						targetMoveDirn.Normalize();
						currentMoveAmount = 1;

						Vector2 diff = targetMoveDirn - currentMoveDirn;
						Vector2 moveDirnNext;
						if (diff.LengthSquared() < 0.00001f)
						{
							moveDirnNext = targetMoveDirn;
						}
						else
						{
							// Steers the current direction toward the target by 8 times the frame
							// time of the difference each frame, then renormalises. At 60 fps that
							// is about 13% of the gap per frame.
							moveDirnNext = Vector2.Normalize(currentMoveDirn + (diff * Engine.Instance.TimeDelta * 8));
						}
						// A NaN or near-zero result from normalising fails both comparisons, and
						// the previous direction is kept.
						if ((Math.Abs(moveDirnNext.X) > 0.0001f) || (Math.Abs(moveDirnNext.Y) > 0.0001f))
						{
							currentMoveDirn = moveDirnNext;
						}
					}
					else
					{
						currentMoveDirn = Vector2.Zero;
						currentMoveAmount = 0;
					}
				}
				if (aimKeys != null)
				{
					var oldPos = screenPos;
					screenPos = Engine.Instance.Camera.Project(Position, Matrix.Identity);
					// Mouse Y is flipped so up is positive. The player's projected screen position
					// is subtracted, leaving the cursor offset from the player.
					mouseOffset = new Vector2(Input.MouseX, -Input.MouseY) + new Vector2(-(int)screenPos.X, (int)screenPos.Y);
					targetAimDirn = mouseOffset;
					float dirLen = targetAimDirn.LengthSquared();
					if (targetAimDirn != Vector2.Zero)
					{
						targetAimDirn.Normalize();
					}
					// A cursor further than 150 pixels from the player is pulled back onto that
					// radius along the aim direction.
					if (dirLen > 150 * 150)
					{
						mouseOffset.X = targetAimDirn.X * 150;
						mouseOffset.Y = targetAimDirn.Y * 150;
					}
					// With no mouse movement, the player's change on screen since last frame is
					// added to the error total. Whole pixels are moved into mouseOffset, and the
					// fraction is kept. For example, totals of 0.6 then 1.3 move the cursor by 1
					// pixel and leave 0.3.
					if ((Input.MouseDX == 0) && (Input.MouseDY == 0))
					{
						var screenMouseError = new Vector2(screenPos.X - oldPos.X, -screenPos.Y + oldPos.Y);
						screenMouseErrorTotal.X += screenMouseError.X;
						screenMouseErrorTotal.Y += screenMouseError.Y;
						if (Math.Abs(screenMouseErrorTotal.X) > 1)
						{
							float sgn = Math.Sign(screenMouseErrorTotal.X);
							float whole = sgn * (float)Math.Floor(Math.Abs(screenMouseErrorTotal.X));
							screenMouseErrorTotal.X -= whole;
							mouseOffset.X += whole;
						}
						if (Math.Abs(screenMouseErrorTotal.Y) > 1)
						{
							float sgn = Math.Sign(screenMouseErrorTotal.Y);
							float whole = sgn * (float)Math.Floor(Math.Abs(screenMouseErrorTotal.Y));
							screenMouseErrorTotal.Y -= whole;
							mouseOffset.Y += whole;
						}
					}
					else
					{
						
						screenMouseErrorTotal = Vector2.Zero;
					}
					
					// Puts the system cursor back at the player plus the clamped offset,
					// converting the upward Y back to screen coordinates.
					Mouse.SetPosition((int)(screenPos.X + mouseOffset.X), 
						(int)(screenPos.Y - mouseOffset.Y));

					// aimKeys use the same left, right, up, down order as moveKeys. A held key
					// replaces that component of the mouse-derived aim.
					if (Input.KeyDown(aimKeys[0]))
					{
						targetAimDirn.X = -1;
					}
					else if (Input.KeyDown(aimKeys[1]))
					{
						targetAimDirn.X = 1;
					}

					if (Input.KeyDown(aimKeys[2]))
					{
						targetAimDirn.Y = 1;
					}
					else if (Input.KeyDown(aimKeys[3]))
					{
						targetAimDirn.Y = -1;
					}

					if ((targetAimDirn.X != 0) && (Math.Sign(currentAimDirn.X) != Math.Sign(targetAimDirn.X)))
					{
						currentAimDirn.X = -currentAimDirn.X;
					}

					// The aim locks when the left-stick button is held or when aim and move
					// directions differ by more than about 60 degrees, which is a dot product
					// below 0.5.
					bool forceLock = Input.ButtonDownGeneric(ButtonGeneric.LeftStick) ||
						Vector2.Dot(targetAimDirn, targetMoveDirn) < 0.5f;
					currentAimDirn = targetAimDirn;
					// On this path currentAimAmount is 1 only while moving and either locked or
					// holding ShootA.
					if ((forceLock || Input.ButtonDownMapped(MapBtn(PlayerInput.ShootA))) && 
						(currentMoveDirn != Vector2.Zero))
					{
						currentAimAmount = 1;
					}
					else
					{
						currentAimAmount = 0;
					}
				}
			}

			gunAim = VectorUtils.GetRotationAngle(currentAimDirn);

			float upperArmAngle = 0;
			Vector2 upperBodyVel = bodyBody.LinearVelocity;
			// Horizontal speed maps to a lean: up to 4 units of speed scale linearly into 0 to 1,
			// then into up to π/8 against the direction of travel. For example, X velocity 2 gives
			// −π/16.
			float upperBodyAngle = Math.Sign(upperBodyVel.X) * Math.Min(Math.Abs(upperBodyVel.X) / 4, 1);
			
			upperBodyAngle = -upperBodyAngle * (MathHelper.PiOver4) * 0.5f;

			facingLeft = currentAimDirn.X < 0;

			// The weapon bone gets the aim angle, plus half a turn when facing left, and the arm's
			// default angle flips sign with the facing.
			if (facingLeft)
			{
				if (boneWeapon != null)
				{
					boneWeapon.RotRadians = gunAim + (float)Math.PI;
				}
				upperArmAngle = (float)Math.PI / 2;
			}
			else
			{
				if (boneWeapon != null)
				{
					boneWeapon.RotRadians = gunAim;
				}
				upperArmAngle = -(float)Math.PI / 2;
			}
			
			// decorative look for throwing grenades (hard to do with anims)
			var gun = CurrentWeapon as BombWeapon;
			if (gun != null)
			{
				// A bomb that was held last frame and is gone now has just been thrown. The arm
				// swings toward the angle of the bomb's velocity, with a quarter turn added when
				// facing right.
				if (holdingBombLast != null && gun.holdingBomb == null)
				{
					// just released a bomb
					throwTimer = 0.5f;
					throwTarget = VectorUtils.GetRotationAngle(holdingBombLast.body.LinearVelocity);
					
					if (!facingLeft)
					{
						throwTarget += (float)Math.PI / 2;
					}
				}
				holdingBombLast = gun.holdingBomb;
			}

			// During a throw the arm angle shrinks linearly toward zero over 0.5 seconds.
			if (throwTimer > 0)
			{
				upperArmAngle = throwTarget * throwTimer;
				throwTimer -= Engine.Instance.TimeDelta;
			}
			else if (upperBodyVel.Y < -0.5f && Math.Abs(upperBodyVel.Y) > 0.5f * Math.Abs(upperBodyVel.X))
			{
				upperBodyVel.Normalize();
				upperArmAngle = (Math.Abs(upperBodyVel.Y) - Math.Abs(upperBodyVel.X)) * upperArmAngle;
			}
			else
			{
				// position arm so that it is upright, not naturally matching the hips, which look weird when on face.
				upperArmAngle = upperBodyAngle * 1.2f;
			}
			
			if (facingLeft != facingLeftLast)
			{
				// discontinuity, make sure no big discontinuous spin applied into arm angle
				boneArm.RotRadians = upperArmAngle;
				boneBody.RotRadians = upperBodyAngle;
			}

			// Bones ease toward their targets instead of snapping. The arm closes 10 times and the
			// body 6 times the frame time of the gap each frame, which is about 17% and 10% at 60
			// fps.
			var armDelta = upperArmAngle - boneArm.RotRadians;
			boneArm.RotRadians += armDelta * Engine.Instance.TimeDelta * 10;

			var bodyDelta = upperBodyAngle - boneBody.RotRadians;
			boneBody.RotRadians += bodyDelta * Engine.Instance.TimeDelta * 6;

			// Both eyes follow the weapon angle, less the body lean, so they look along the aim.
			boneEye1.RotRadians = boneWeapon.RotRadians - upperBodyAngle;
			boneEye2.RotRadians = boneWeapon.RotRadians - upperBodyAngle;

		}

		/// <summary>
		/// Runs only while alive. Order matters: the state machine applies this frame's force
		/// first, then effects and specials are updated, and the final speed cap is applied last.
		/// </summary>
		protected override void UpdateStates()
		{			
			if (!isAlive)
			{
				return;
			}

			Stats.AllWeapons.TotalTime += Engine.Instance.TimeDelta;
			// Adds play time to overall stats and to the currently selected weapon.
			Stats.Weapons[currentWeaponId].TotalTime += Engine.Instance.TimeDelta;

			StateMachine.Update();

			float maxSpeed = Settings.GetMaxSpeed();
			float speed = bodyBody.LinearVelocity.Length();

			var jetPos3 = new Vector3(JetPos, 0);
			if (isActivated)
			{
				emitJetSmoke.Position = jetPos3;
				emitRocketFire.Position = jetPos3;
				if (emitDistortion != null)
				{
					emitDistortion.Position = jetPos3;
				}
			}
			// A facing change mirrors the nozzle across the body, so emitters are snapped instead
			// of trailing particles across the character.
			if (facingLeftLast != facingLeft)
			{
				emitJetSmoke.emitter.ResetPosition(jetPos3);
				emitRocketFire.emitter.ResetPosition(jetPos3);
				if (emitDistortion != null)
				{
					emitDistortion.emitter.ResetPosition(jetPos3);
				}
			}
			
			// Upward share of input scaled by move amount. For example, keyboard straight up gives
			// 1, stick diagonal up-right at full tilt gives about 0.71, and downward gives
			// negative values.
			float upness = Vector2.Dot(targetMoveDirn, Vector2.UnitY) * currentMoveAmount;
			// Smoke stops only when pushing downward past −0.1. Otherwise it stays on, at a rate
			// scaled below.
			if (upness < -0.1f)
			{
				// downwards
				if (emitJetSmoke.EmitEnabled)
				{
					emitJetSmoke.EnableEmitter(false);
				}
			}
			else
			{
				if (!emitJetSmoke.EmitEnabled)
				{
					emitJetSmoke.EnableEmitter(true);
				}
			}

			// Below 0.2 upness the thrust loop stops and rocket fire and distortion turn off.
			if (upness < 0.2f)
			{
				if (ThrustSound != null && ThrustSound.IsPlaying)
				{
					ThrustSound.Stop(AudioStopOptions.Immediate);
					ThrustSound = null;
				}

				if (emitRocketFire.EmitEnabled)
				{
					emitRocketFire.EnableEmitter(false);
					if (emitDistortion != null)
					{
						emitDistortion.EnableEmitter(false);
					}
				}
			}
			else
			{
				if (ThrustSound == null || !ThrustSound.IsPlaying)
				{
					// The loop starts only on the frame upness crosses 0.2 from below. The rocket
					// sound is used during the speed special, and the jet sound otherwise.
					if (upnessLast < 0.2f)
					{
						if (specialSpeedEnabled)
						{
							ThrustSound = Engine.Instance.Audio.Play(Settings.RocketSound, true);
							Engine.Instance.Audio.Play(Settings.RocketSoundStart);
						}
						else
						{
							ThrustSound = Engine.Instance.Audio.Play(Settings.JetSound, true);
							Engine.Instance.Audio.Play(Settings.JetSoundStart);
						}
					}
				}

				if (!emitRocketFire.EmitEnabled)
				{
					emitRocketFire.EnableEmitter(true);
					if (emitDistortion != null)
					{
						emitDistortion.EnableEmitter(true);
					}
				}
			}

			if (emitJetSmoke.EmitEnabled)
			{
				var jetPower = emitRateJet;
				// Below 0.8 upness, smoke rate is scaled by (upness + 0.2) raised to 1.8, or to
				// 1.2 during the speed special. For example, upness 0.3 gives 0.5 raised to 1.8,
				// about 0.29 of the base rate. At 0.8 the factor reaches 1, so there is no jump.
				if (upness < 0.8f)
				{
					float power = specialSpeedEnabled ? 1.2f : 1.8f;
					float mul = (float)Math.Pow(upness + 0.2f, power);
					jetPower *= mul;
				}
				emitJetSmoke.emitter.EmitRate = jetPower;
			}

			if (emitRocketFire.EmitEnabled)
			{
				if (upness < 0.2f)
				{
					emitRocketFire.emitter.EmitRate = 0;
					if (emitDistortion != null)
					{
						emitDistortion.emitter.EmitRate = 0;
					}
				}
				else if (upness < 0.8f)
				{
					// Same curve for fire, with exponents 1.4 or 1.1. For example, upness 0.5
					// gives 0.7 raised to 1.4, about 0.61 of the base fire rate.
					float power = specialSpeedEnabled ? 1.1f : 1.4f;
					float rateScale = (float)Math.Pow(upness + 0.2f, power);
					emitRocketFire.emitter.EmitRate = emitRateFire * rateScale;
					if (emitDistortion != null)
					{
						emitDistortion.emitter.EmitRate = emitRateDistort * rateScale;
					}
				}
				else
				{
					emitRocketFire.emitter.EmitRate = emitRateFire;
					if (emitDistortion != null)
					{
						emitDistortion.emitter.EmitRate = emitRateDistort;
					}
				}
			}

			// Shield and speed timers run down by frame time. Each turns off, with its off
			// animation, once it reaches zero or below.
			if (specialShieldEnabled)
			{
				specialShieldTime -= Engine.Instance.TimeDelta;

				if (specialShieldTime <= 0)
				{
					specialShieldEnabled = false;
					SwitchAnimTo(animHelmetOff);
				}
			}

			if (specialSpeedEnabled)
			{
				emitRocketFire.Position = jetPos3;
				specialSpeedTime -= Engine.Instance.TimeDelta;
				if (specialSpeedTime <= 0)
				{
					if (ThrustSound != null && ThrustSound.IsPlaying)
					{
						ThrustSound.Stop(AudioStopOptions.Immediate);
					}

					specialSpeedEnabled = false;
					SwitchAnimTo(animRocketOff);
				}
				// Applied while the special is on, including the frame it expires.
				maxSpeed *= speedFactor;
			}

			if (isAlive)
			{
				if (timeLeftInvulnerable > 0)
				{
					timeLeftInvulnerable -= Engine.Instance.TimeDelta;
				}

				// Weapon next and previous act only on a just-pressed button, and next takes
				// priority.
				if (Input.ButtonJustDownMapped(MapBtn(PlayerInput.WeaponNext)))
				{
					WeaponNext();
				}
				else if (Input.ButtonJustDownMapped(MapBtn(PlayerInput.WeaponPrev)))
				{
					WeaponPrevious();
				}

				// Each taunt button plays its sound on press, only outside recording mode and only
				// if no taunt sound is still playing. The animation and isTaunting change even
				// when no sound plays. Release returns to the idle face.
				if (Input.ButtonJustDownMapped(MapBtn(PlayerInput.Taunt1)))
				{
					if (!GameSettings.Instance.IsRecordingMode)
					{
						if (TauntSound == null || TauntSound.IsStopped)
						{
							TauntSound = Engine.Instance.Audio.Play(tauntSoundTalk);
						}
					}
					SwitchAnimTo(animTalk);
					isTaunting = true;
				}
				else if (Input.ButtonJustUpMapped(MapBtn(PlayerInput.Taunt1)))
				{
					SwitchAnimTo(animIdleFace);
					isTaunting = false;
				}
				else if (Input.ButtonJustDownMapped(MapBtn(PlayerInput.Taunt2)))
				{
					if (!GameSettings.Instance.IsRecordingMode)
					{
						if (TauntSound == null || TauntSound.IsStopped)
						{
							TauntSound = Engine.Instance.Audio.Play(tauntSoundHappy[PlayerNumber]);
						}
					}

					SwitchAnimTo(animHappyShort);
					isTaunting = true;
				}
				else if (Input.ButtonJustUpMapped(MapBtn(PlayerInput.Taunt2)))
				{
					SwitchAnimTo(animIdleFace);
					isTaunting = false;
				}
				else if (Input.ButtonJustDownMapped(MapBtn(PlayerInput.Taunt3)))
				{
					if (!GameSettings.Instance.IsRecordingMode)
					{
						if (TauntSound == null || TauntSound.IsStopped)
						{
							TauntSound = Engine.Instance.Audio.Play(tauntSoundAngry);
						}
					}
					SwitchAnimTo(character.Anims["GritTeethTaunt"]);
					isTaunting = true;
				}
				else if (Input.ButtonJustUpMapped(MapBtn(PlayerInput.Taunt3)))
				{
					SwitchAnimTo(animIdleFace);
					isTaunting = false;
				}
			}

			// When aiming, the hand pulls back 0.3 along the aim. A gun's fire delay adds kick
			// through weaponKickFactor. The X sign depends on facing to match the flipped sprite.
			if (boneWeapon != null)
			{
				float handOffset = 0;
				if (currentAimAmount > 0)
				{
					handOffset = -0.30f;
				}

				if (CurrentWeapon is GunWeapon)
				{
					var gun = CurrentWeapon as GunWeapon;
					handOffset += gun.BulletManager.FireDelay * weaponKickFactor;
				}

				if (facingLeft)
				{
					boneWeapon.Offset = initWeaponOffset + new Vector2(currentAimDirn.X * handOffset, -currentAimDirn.Y * handOffset);
				}
				else
				{
					boneWeapon.Offset = initWeaponOffset + new Vector2(-currentAimDirn.X * handOffset, -currentAimDirn.Y * handOffset);
				}
			}

			if (currentAimAmount > 0)
			{
				// Aiming slows the player by the settings' factor. When not taunting and not in a
				// play-once animation, the face shows gritted teeth while aiming and the idle face
				// otherwise.
				maxSpeed *= Settings.GetAimSlowdownFactor();

				if (!isTaunting && (character.CurrentAnim.PlayMode != AnimPlayMode.Once))
				{
					SwitchAnimTo(animGritTeeth);
				}
			}
			else
			{
				if (!isTaunting && (character.CurrentAnim.PlayMode != AnimPlayMode.Once))
				{
					SwitchAnimTo(animIdleFace);
				}
			}

			{
				// The speed cap shrinks with move amount raised to 0.35. For example, an amount of
				// 0.5 gives 0.78 of the cap. An amount of 0 gives a cap of 0, so any motion is
				// stopped.
				maxSpeed *= (float)Math.Pow(currentMoveAmount, 0.35);

				if (speed > maxSpeed)
				{
					bodyBody.LinearVelocity = Vector2.Normalize(bodyBody.LinearVelocity) * maxSpeed;
				}
			}

			// The whole character flips whenever the aim points left.
			bool flipVert = currentAimDirn.X < 0;
			character.FlipVertically = flipVert;

			// Entity position follows the physics body, at this entity's Depth.
			Position = new Vector3(bodyBody.position, Depth);

			foreach (var weapon in Weapons)
			{
				weapon.Update();
			}

			foreach (var weapon in SpecialWeapons)
			{
				weapon.Update();
			}

			// Stored last, so the next UpdateControls and UpdateStates compare against this
			// frame's facing and upness.
			facingLeftLast = facingLeft;
			upnessLast = upness;
		}
		#endregion

		#region Collisions
		/// <summary>
		/// Returns false with no effect when the player is dead, invulnerable, shielded, or the
		/// screen is not in Playing. Otherwise it rumbles, plays the hit animation, may play a
		/// sound, records the damage and defers to the base.
		/// </summary>
		public override bool DoDamage(float hitPoints, ThrongEntity damager)
		{
			if (!isAlive)
			{
				return false;
			}

			if (timeLeftInvulnerable > 0 || specialShieldEnabled)
			{
				return false;
			}

			var screen = Screen as PlayingScreen;
			if (screen.CurrentState != PlayingScreenState.Playing)
			{
				return false;
			}

			// Outside deathmatch each hit grants 1.5 seconds of invulnerability. In deathmatch no
			// time is granted here.
			if (GameSettings.Instance.Mode != ThrongGameMode.DeathMatch)
			{
				timeLeftInvulnerable = 1.5f;
			}
			var controllerIndex = GameSettings.Instance.Players[PlayerNumber].ControllerIndex;
			if (controllerIndex < 4)
			{
				// Rumble strength is damage divided by 200, held between 0.2 and 1. For example,
				// 50 damage gives 0.25, and 10 damage gives 0.2.
				Input.PadVibrate[controllerIndex] = Math.Max(0.2f, Math.Min(1, hitPoints / 200));
			}
			SwitchAnimTo(animHit);

			// sound effects
			if (!GameSettings.Instance.IsRecordingMode)
			{
				// The roll is 0 to 99, multiplied by 4 in deathmatch. Outside deathmatch 36% of
				// hits play a sound. In deathmatch only rolls 0 to 8 fall under 36, so about 9%
				// do.
				int fac = GameSettings.Instance.Mode == ThrongGameMode.DeathMatch ? 4 : 1;
				int soundRoll = screen.Rand.Next(100) * fac;
				
				if (soundRoll < 12)
				{
					Engine.Instance.Audio.Play(Settings.HitSound1);
				}
				else if (soundRoll < 24)
				{
					Engine.Instance.Audio.Play(Settings.HitSound2);
				}
				else if (soundRoll < 36)
				{
					Engine.Instance.Audio.Play(Settings.HitSound3);
				}
			}

			Stats.DamageTaken += hitPoints;

			return base.DoDamage(hitPoints, damager);
		}

		/// <summary>
		/// Returning false makes the physics engine ignore the contact. This happens when
		/// categories don't match, when an enemy spawned less than 0.5 seconds ago, or when either
		/// side is dead. Every other contact is kept.
		/// </summary>
		protected bool BallsPlayerCollisionEvent(Geom geometry1, Geom geometry2, ContactList contactList)
		{
			if ((geometry1.CollidesWith & geometry2.CollisionCategories) == CollisionCategory.None)
			{
				return false;
			}

			if (geometry2.Tag is EnemyBall)
			{
				var enemy = geometry2.Tag as EnemyBall;
				if (enemy.IsAlive && isAlive)
				{
					var delta = screen.TotalTimeInLevel - enemy.activateTime;
					{
						if (delta < 0.5)
						{
							// recently spawned, don't hit
							return false;
						}
					}

					// A bomb enemy that touches a vulnerable player is killed and explodes at its
					// position. If the player is protected, the bomb only takes damage equal to
					// its maximum hit points.
					if (enemy.Settings.BehaviourType == EnemyBehaviourType.Bomb)
					{
						var pos = enemy.bodyBody.position;
						
						if (timeLeftInvulnerable <= 0 && !specialShieldEnabled)
						{
							enemy.Kill();
							screen.DoExplosion(enemy, -1, pos,
								8, 400, "bomb_explosion", true, true);
						}
						else
						{
							enemy.DoDamage(enemy.HitPointsMax, this);
						}
					}
					else
					{
						// Other enemies show a hit sprite at the first contact point and deal
						// their touch damage. Then the invulnerability timer is set to 1 second,
						// replacing the value DoDamage may have set.
						if (timeLeftInvulnerable <= 0 && !specialShieldEnabled)
						{
							hitSprite.Position = new Vector3(contactList[0].Position, 0);
							hitSprite.Activate(Screen);
							DoDamage(enemy.Settings.PlayerTouchDamage, enemy);
							timeLeftInvulnerable = 1;
						}
					}
				}
				else
				{
					return false;
				}
			}

			return true;
		}
		#endregion

		#region Rendering
		public override void Draw()
		{
			character.MatrixWorld = MatrixWorld;
			// The transform cache is resized to the bone count and refilled every draw. JetPos and
			// the attach positions read from it.
			if (AbsoluteTransforms.Length != character.Bones.Count)
			{
				AbsoluteTransforms = new Matrix[character.Bones.Count];
			}
			
			character.CopyAbsoluteTransformsTo(AbsoluteTransforms);

			bool visible = true;
			// For 3 seconds after respawn, while invulnerable, the player is drawn only on odd
			// tenths of a second, giving a blink with a 0.2-second cycle.
			if (IsInvulnerable && ((screen.TotalTimeInLevel - lastRespawnTime) < 3))
			{
				visible = (((int)(screen.TotalTimeInLevel * 10)) % 2) == 1;
			}
			if (!isCulled && visible)
			{
				var batch = screen.GetBatch(drawType);

				if (specialShieldEnabled || specialSpeedEnabled)
				{
					bool helmetShow = true;
					// In the last 2 seconds of a special, its helmet or jetpack quads blink at 8
					// steps per second. The jetpack is half a step out of phase with the helmet.
					if (specialShieldEnabled && specialShieldTime < 2)
					{
						helmetShow = (((int)(screen.TotalTimeInLevel * 8)) % 2) == 1;
					}
					bool jetpackShow = true;
					if (specialSpeedEnabled && specialSpeedTime < 2)
					{
						jetpackShow = (((int)((screen.TotalTimeInLevel * 8) + 0.5f)) % 2) == 1;
					}
					foreach (var quad in character.Quads)
					{
						// A quad is skipped only when its bone is the hidden helmet or the hidden
						// jetpack. All other quads draw normally.
						if (helmetShow || (character.Bones[quad.BoneIndex] != boneHelmet))
						{
							if (jetpackShow || (character.Bones[quad.BoneIndex] != boneRocket))
							{
								batch.AddGeometry(quad.Verts, quad.Texture, AbsoluteTransforms[quad.BoneIndex]);
							}
						}
					}
				}
				else
				{
					foreach (var quad in character.Quads)
					{
						batch.AddGeometry(quad.Verts, quad.Texture, AbsoluteTransforms[quad.BoneIndex]);
					}
				}
				
				CurrentWeapon.Draw();
			}
		}

		/// <summary>
		/// Recolours every bone tint whose red and green bytes are not both 255 in XNA's packed
		/// colour, keeping each tint's alpha. Animation tint keys get the same treatment.
		/// </summary>
		void UpdateCharacterColour(Color newColor)
		{
			foreach (var bone in character.Bones)
			{
				if ((bone.Tint.PackedValue & 0xFFFF) != 0xFFFF) // white
				{
					bone.Tint = new Color(newColor.R, newColor.G, newColor.B, bone.Tint.A);
				}
			}

			var anims = character.Anims.Values;
			var keyTimes = new List<float>(10);
			foreach (var anim in anims)
			{
				foreach (var channel in anim.Channels)
				{
					var tChannel = channel as AnimationChannelTint;
					if (tChannel != null)
					{
						// Matching key times are gathered first, so the loop over tChannel.Keys
						// finishes before any key is written.
						keyTimes.Clear();
						foreach (float keyTime in tChannel.Keys)
						{
							if ((tChannel[keyTime].PackedValue & 0xFFFF) != 0xFFFF)
							{
								keyTimes.Add(keyTime);
							}
						}

						foreach (var keyTime in keyTimes)
						{
							var keyColour = tChannel[keyTime];
							tChannel[keyTime] = new Color(newColor.R, newColor.G, newColor.B, keyColour.A);
						}
					}
				}
			}
		}
		#endregion

		#region PlayerStates
		/// <summary>
		/// Applies movement force each update. While a direction is held, drag is nearly zero.
		/// After release, heavy drag brings the player to a stop. Gravity is ignored in both cases.
		/// </summary>
		private class StateFloat : PlayerState
		{
			public StateFloat(BallsPlayer player)
				: base(player)
			{
			}

			public override void Update()
			{
				var moveDirn = Vector2.Zero;

				// apply drift
				if (player.currentMoveAmount != 0)
				{
					moveDirn = player.currentMoveDirn * player.Settings.GetMoveForce();
					player.bodyBody.LinearDragCoefficient = 0.001f;
					player.bodyBody.IgnoreGravity = true;
				}
				else
				{
					// slow player down drastically once they release stick
					player.bodyBody.LinearDragCoefficient = 8;
					player.bodyBody.IgnoreGravity = true;
				}
				
				// position players against edge of screen if needed
				if (player.screen.LevelSettings.PlayerScreenRestrict)
				{
					// When the level restricts players to the screen, a player at a screen edge is
					// held inside a margin. The X margin is twice the aspect ratio, about 3.56 at
					// 16:9, and the Y margin is 2. Outward velocity and outward force are removed.
					var marginX = Engine.Instance.Camera.AspectRatio * 2;
					var marginY = 2;
					var bodyVel = player.bodyBody.LinearVelocity;
                    var bodyPos = player.bodyBody.position;
					if (player.screen.playerAtLeft && (bodyPos.X > player.screen.ScreenMax.X - marginX))
					{
						moveDirn.X = Math.Min(moveDirn.X, 0);
						player.bodyBody.LinearVelocity = new Vector2(0, bodyVel.Y);
						player.bodyBody.Position = new Vector2(player.screen.ScreenMax.X - marginX, bodyPos.Y);
					}
					else if (player.screen.playerAtRight && (bodyPos.X < player.screen.ScreenMin.X + marginX))
					{
						moveDirn.X = Math.Max(moveDirn.X, 0);
						player.bodyBody.LinearVelocity = new Vector2(0, bodyVel.Y);
						player.bodyBody.Position = new Vector2(player.screen.ScreenMin.X + marginX, bodyPos.Y);
					}
					
					if (player.screen.playerAtBottom && (bodyPos.Y > player.screen.ScreenMax.Y - marginY))
					{
						moveDirn.Y = Math.Min(moveDirn.Y, 0);
						player.bodyBody.LinearVelocity = new Vector2(bodyVel.X, 0);
						player.bodyBody.Position = new Vector2(bodyPos.X, player.screen.ScreenMax.Y - marginY);
					}
					else if (player.screen.playerAtTop && (bodyPos.Y < player.screen.ScreenMin.Y + marginY))
					{
						moveDirn.Y = Math.Max(moveDirn.Y, 0);
						player.bodyBody.LinearVelocity = new Vector2(bodyVel.X, 0);
						player.bodyBody.Position = new Vector2(bodyPos.X, player.screen.ScreenMin.Y + marginY);
					}
				}

                // The force is applied after any edge clamping, so it never pushes the player past
                // a restricted edge.
                player.bodyBody.ApplyForce(ref moveDirn);
			}
		}

		/// <summary>
		/// Adds nothing to PlayerState beyond the constructor.
		/// </summary>
		private class StateShoot : PlayerState
		{			
			public StateShoot(BallsPlayer player)
				: base(player)
			{
			}
		}

		private class StateIdle : PlayerState
		{
			public StateIdle(BallsPlayer player)
				: base(player)
			{
			}
		}

		private class StateBallsGlobal : PlayerState
		{
			public StateBallsGlobal(BallsPlayer player)
				: base(player)
			{
			}
		}
		#endregion
	}
}
