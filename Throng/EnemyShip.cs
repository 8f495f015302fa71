/*
 * An enemy ship that spawns in two passes: its first activation only queues a delayed warp effect
 * and a delayed re-activation, and the second activation resets its hit points, timers, physics
 * body and health bar, then starts it in a random patrol or fly state. Taking damage makes it
 * lunge at the nearest player, dodge away, or switch between patrol and fly. Touching a player
 * deals damage and may set a retreat force. Death disables physics, plays an optional die
 * animation, queues debris and may drop a pickup. EntityState ties each state to a character
 * animation.
 */
namespace Throng
{
	[Arands.Core.Actor("Enemy Spawn Zone", "Dynamics", typeof(Throng.EnemyShip))]
	public class EnemyShip : Throng.ThrongEntity
	{
		/// <summary>
		/// These ids are indices into StateMachine.States and must match the order in which
		/// InitStateMachine adds the states: patrol, fly, dead.
		/// </summary>
		public const int STATE_PATROL = 0;
		public const int STATE_FLY = 1;
		public const int STATE_DEAD = 2;

		public Throng.EnemyShipSettings Settings;
		public bool HasSpawned;

		internal float spawnTimer;
		internal float decisionTimer;
		internal float maxTime;
		protected double lastLungeTime;
		private double lastPlayerHitTime;
		private double lastDodgeTime;
		private double spawnTime;

		protected Microsoft.Xna.Framework.Vector2 lungeForce;

		protected float returnToIdleCountDown = 0;

		private Arands.Core.ComponentParticleEmitter SpawnBallEmitter;
		private Arands.Core.ComponentParticleEmitter SpawnEmitter;

		private StateFly stateFly;
		private Arands.Core.Cue ThrustSound;
		internal Arands.Core.CharacterBone boneWeapon;
		protected Throng.HudSquareOne hudScreen;
		protected Arands.Core.LevelBarSprite HealthBar;
		protected Arands.Core.Anim animHit;
		protected Arands.Core.Anim animDie;
		private Arands.Core.ComponentCommand delayedActivate;
		private Arands.Core.ComponentCommand delayedDistort;
		private Arands.Core.ComponentCommand delayedDeathDebris;

		static float alienSpawnZDepthMin = -0.6f;
		static float alienSpawnZIncrement = 0.01f;
		static int alienSpawnZRegions = 50;


		/// <summary>
		/// Picks one of 50 depths spaced 0.01 apart. Next(50) gives 0 to 49, so the result runs
		/// from -0.6 up to -0.6 + 0.49 = -0.11.
		/// </summary>
		float GetRandomAlienDepth()
		{
			return alienSpawnZDepthMin + alienSpawnZIncrement * screen.Rand.Next(alienSpawnZRegions);
		}

		public override void ApplySettings(Arands.Core.ComponentSettings settings)
		{
			base.ApplySettings(settings);

			Settings = settings as Throng.EnemyShipSettings;
			if (Settings == null)
			{
				throw new System.ArgumentException("Incorrect settings type. Expected EnemyShipSettings, got " + settings.GetType().Name);
			}

			// This changes the list held by the settings object itself, so the removal stays in
			// place for anything else that reads those settings.
			if (Arands.Core.Engine.Instance.IsTrialMode)
			{
				Settings.PossiblePickups.Remove(PickupType.HitPoints);
				Settings.PossiblePickups.Remove(PickupType.ThrusterBoost);
			}
		}

		public override void Initialize()
		{
			this.position = Settings.Position;

			hudScreen = Arands.Core.Engine.Instance.GameScreens.GetScreen<Throng.HudSquareOne>();

			base.Initialize();

			RadiusForDamage = Settings.RadiusForDamage;

			// The mass of every physics element is summed so that hoverForce = totalMass *
			// -Gravity cancels gravity exactly. StateFly then moves the ship with flyForce alone.
			var totalMass = 0f;
			foreach (var pe in PhysicsObject.Elements)
			{
				totalMass += pe.Body.Mass;
			}

			boneWeapon = character.FindBone("Weapon");

			// This cast only works if the machine already holds the StateFly added by
			// InitStateMachine at index STATE_FLY.
			stateFly = (StateFly)StateMachine.States[STATE_FLY];
			stateFly.hoverForce = totalMass * -Screen.PhysicsSim2D.Gravity;

			InitializeParticles();

			
			{
				var overlaySettings = new Arands.Core.LevelBarSettings();
				overlaySettings.TextureName = "UI/ui_sheet";
				overlaySettings.BorderTextureName = "UI/ui_sheet";
				overlaySettings.UVRect = Arands.Core.SpriteSheetUtils.GetUVRect(Arands.Core.Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "BarGradientHorizontal");
				overlaySettings.BorderUVRect = Arands.Core.SpriteSheetUtils.GetUVRect(Arands.Core.Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "BarGradientHorizontalBorder");
				overlaySettings.Position = Microsoft.Xna.Framework.Vector2.Zero;
				// The bar's width grows with maximum hit points up to a cap: 1000 HP gives 0.2,
				// and 2000 HP or more gives 0.4.
				overlaySettings.Size = new Microsoft.Xna.Framework.Vector2(System.Math.Min(0.4f, Settings.HitPointsMax / 5000f), 0.015f);
				overlaySettings.Pivot = new Microsoft.Xna.Framework.Vector2(0, 1);
				overlaySettings.Tint = Microsoft.Xna.Framework.Color.Red;

				HealthBar = overlaySettings.CreateComponent(hudScreen) as Arands.Core.LevelBarSprite;
				HealthBar.Initialize();
			}

			// Both spawn commands are created once and then queued again on each delayed
			// activation. With a SpawnDelay of 2, the distortion fires after 1 and the activation,
			// which targets this component by Settings.Name, fires after 2.
			delayedActivate = Arands.Core.ComponentCommand.CreateCommand(Screen, Settings.Name, Arands.Core.CommandType.Activate, null, Settings.SpawnDelay);

			delayedDistort = Arands.Core.ComponentCommand.CreateCommand(Screen, null, Arands.Core.CommandType.Distort, null, Settings.SpawnDelay * 0.5f);
			delayedDistort.OnExecute = TriggerDistort;

			// This reuses the Distort command type, but OnExecute is set to TriggerSpawnDebris, so
			// it spawns debris deathDebrisDelay seconds after Kill queues it.
			delayedDeathDebris = Arands.Core.ComponentCommand.CreateCommand(Screen, null, Arands.Core.CommandType.Distort, null, deathDebrisDelay);
			delayedDeathDebris.OnExecute = TriggerSpawnDebris;

			// Only the geoms of the first physics element get the player-contact handler.
			foreach (var geom in PhysicsObject.Elements[0].Geoms)
			{
				geom.OnCollision = ShipCollisionEvent;
			}
		}

		protected virtual void InitializeParticles()
		{
			var particleSettings = new Arands.Core.ParticleEmitterSettings(Settings.ParticlesSpawn);
			particleSettings.UseScaleAsRegion = true;
			particleSettings.Scale = new Microsoft.Xna.Framework.Vector3(0.5f, 0.5f, 0f);

			SpawnBallEmitter = particleSettings.CreateComponent(ParentScreen) as Arands.Core.ComponentParticleEmitter;
			SpawnBallEmitter.Initialize();

			particleSettings = new Arands.Core.ParticleEmitterSettings(Settings.ParticlesSpawnShip);
			particleSettings.UseScaleAsRegion = true;
			particleSettings.Scale = new Microsoft.Xna.Framework.Vector3(2f, 2f, 0f);

			SpawnEmitter = particleSettings.CreateComponent(ParentScreen) as Arands.Core.ComponentParticleEmitter;
			SpawnEmitter.Initialize();
		}

		/// <summary>
		/// Returning false from a Farseer OnCollision handler cancels the contact, so for 2 seconds
		/// after spawning the ship neither hurts a player nor collides with one. Otherwise it deals
		/// touch damage. If more than 0.2 s has passed since the last hit, there is a 60% chance
		/// that lungeForce is set to point away from the closest player, which need not be the
		/// player touched.
		/// </summary>
		bool ShipCollisionEvent(FarseerGames.FarseerPhysics.Collisions.Geom geometry1, FarseerGames.FarseerPhysics.Collisions.Geom geometry2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
		{
			var player = geometry2.Tag as Player;
			if (player != null)
			{
				// Don't cause damage if I've just spawned
				if (Screen.TotalTimeInLevel - spawnTime < 2)
				{
					return false;
				}

				player.DoDamage(Settings.PlayerTouchDamage, this);

				var rand = (float)Screen.Rand.NextDouble();
				if (Screen.TotalTimeInLevel - lastPlayerHitTime > 0.2f && rand < 0.6f)
				{
					// Recording the dodge here also blocks DoDamage from lunging or dodging for
					// the next second.
					lastDodgeTime = Screen.TotalTimeInLevel;
					var aPos = PhysicsObject.Elements[0].Body.Position;
					var closestPlayer = Screen.GetClosestPlayer(new Microsoft.Xna.Framework.Vector3(aPos, 0));
					var dirn = Microsoft.Xna.Framework.Vector2.Normalize(aPos - closestPlayer.bodyBody.Position);
					lungeForce = dirn;
					lungeForce *= Settings.RetreatForce;
				}

				// Record the hit time
				lastPlayerHitTime = Screen.TotalTimeInLevel;
			}
			return true;
		}

		/// <summary>
		/// The emitter bursts for 1 second and is deactivated 1 + its particle Duration later, so
		/// particles already emitted can finish.
		/// </summary>
		protected virtual void TriggerDistort()
		{
			var aPos = new Microsoft.Xna.Framework.Vector3(PhysicsObject.Elements[0].Body.Position, 0);
			SpawnEmitter.Position = aPos;

			SpawnEmitter.Activate(Screen);
			SpawnEmitter.EmitBurstTime = 1;
			SpawnEmitter.Deactivate(1 + SpawnEmitter.system.Settings.Duration);

			Screen.ActivateWarpDistortion(aPos, new Microsoft.Xna.Framework.Vector2(5, 5), 2, false);
		}

		public void TriggerSpawnDebris()
		{
			// Spawns 12 debris pieces of the configured class and 6 green balls, spread over a
			// full circle.
			Screen.SpawnDebris(Settings.DeathDebrisClassName, PhysicsObject.Elements[0].Body.Position, 12, 2 * (float)System.Math.PI);
			Screen.SpawnDebris("Throng.EnemyBallGreen", PhysicsObject.Elements[0].Body.Position, 6, 2 * (float)System.Math.PI);
		}

		public void TriggerSpawnParticles()
		{
		}

		/// <summary>
		/// Returns whether this hit killed the ship. Hits on a dead ship are ignored and return
		/// false.
		/// </summary>
		public override bool DoDamage(float hitPoints, ThrongEntity damager)
		{
			if (!isAlive)
				return false;

			var killed = base.DoDamage(hitPoints, damager);

			if (killed)
			{
				if (!string.IsNullOrEmpty(Settings.DeathSound1))
					Arands.Core.Engine.Instance.Audio.Play(Settings.DeathSound1);
			}
			else
			{
				if (!string.IsNullOrEmpty(Settings.HitSound))
					Arands.Core.Engine.Instance.Audio.Play(Settings.HitSound);

				// Only change animation on hit if not one shot mode
				if (animHit != null && this.canPlayHitAnim)
				{
					character.CurrentAnim = animHit;
					animHit.Play();
					this.returnToIdleCountDown = animHit.Duration;
				}

				// Every surviving hit clears decisionTimer.
				decisionTimer = 0;

				// 3 different things to do, with increasing probabilities:
				//  1. little dodge
				//  2. big dodge
				//  3. aggressive lunge
				var rand = (float)Screen.Rand.NextDouble();
				// A lunge or dodge needs at least one player, more than 2 s since the last lunge
				// and more than 1 s since the last dodge. Without these, the state toggle below
				// always runs. With Aggressiveness 0.3, rand < 0.3 lunges, 0.3 to 0.65 dodges, and
				// anything higher toggles state. With Aggressiveness 0, no lunge is possible and
				// half of the allowed hits dodge.
				var doAttack = Screen.Players.Count > 0 && Screen.TotalTimeInLevel - lastLungeTime > 2 && Screen.TotalTimeInLevel - lastDodgeTime > 1;
				if (doAttack && Settings.Aggressiveness > 0 && rand < Settings.Aggressiveness)
				{
					lastLungeTime = Screen.TotalTimeInLevel;
					var aPos = PhysicsObject.Elements[0].Body.Position;
					var closestPlayer = Screen.GetClosestPlayer(new Microsoft.Xna.Framework.Vector3(aPos, 0));
					var dirn = Microsoft.Xna.Framework.Vector2.Normalize(closestPlayer.bodyBody.Position - aPos);
					// Add some randomness
					dirn += new Microsoft.Xna.Framework.Vector2((float)Screen.Rand.NextDouble() * 0.2f - 0.1f, (float)Screen.Rand.NextDouble() * 0.2f - 0.1f);
					lungeForce = dirn;
					lungeForce *= Settings.LungeForce;
				}
				else if (doAttack && rand < Settings.Aggressiveness + 0.5f * (1 - Settings.Aggressiveness))
				{   // Proportion of the time that we don't lunge, we dodge
					lastDodgeTime = Screen.TotalTimeInLevel;
					var aPos = PhysicsObject.Elements[0].Body.Position;
					var closestPlayer = Screen.GetClosestPlayer(new Microsoft.Xna.Framework.Vector3(aPos, 0));
					var dirn = Microsoft.Xna.Framework.Vector2.Normalize(aPos - closestPlayer.bodyBody.Position);
					// Add some randomness
					dirn += new Microsoft.Xna.Framework.Vector2((float)Screen.Rand.NextDouble() * 0.2f - 0.1f, (float)Screen.Rand.NextDouble() * 0.2f - 0.1f);
					lungeForce = dirn;
					lungeForce *= Settings.RetreatForce;
				}
				else
				{
					// Switch to other state when hit, unless that state is currently flying back up again
					if (StateMachine.CurrentId == STATE_FLY)
					{
						StateMachine.SetState(STATE_PATROL);
					}
					else
					{
						StateMachine.SetState(STATE_FLY);
						// This gives a sideways push between -5 and 5 and an upward push of 20.
						stateFly.flyForce = new Microsoft.Xna.Framework.Vector2(10 * (float)(Screen.Rand.NextDouble() - 0.5), 20);
					}
				}
			}
			return killed;
		}

		public override void Kill()
		{
			// The IsAlive guard makes repeated Kill calls do nothing.
			if (IsAlive)
			{
				isAlive = false;
				PhysicsObject.Elements[0].Enabled = false;

				StateMachine.SetState(STATE_DEAD);
				(Screen as Throng.PlayingScreen).MajorEnemyKilled();

				// The id is read before Add, so it is the index of the point added next. That
				// point carries a time 3 seconds ahead of now.
				visiblePointId = Screen.VisiblePoints.Count;
				Screen.VisiblePoints.Add(new Throng.LevelScreen.VisiblePoint(PhysicsObject.Elements[0].Body.Position, Screen.TotalTimeInLevel + 3));

				if (animDie != null)
				{
					character.CurrentAnim = this.animDie;
					animDie.Play();
					// With a die animation, deactivation waits for the animation to finish and the
					// camera shakes. Without one, the ship deactivates at once.
					base.Deactivate(animDie.Duration);
					Arands.Core.Engine.Instance.Camera.DoShake(1, 1.5f);
				}
				else
					base.Deactivate();

				Screen.Commands.Add(delayedDeathDebris);

				PreDeactivate();

				if (Settings.PickupProbability > 0)
				{
					var rand = (float)Screen.Rand.NextDouble();
					if (rand < Settings.PickupProbability)
					{
						// The pickup type is chosen uniformly from PossiblePickups, which trial
						// mode may already have trimmed in ApplySettings.
						var pickupIndex = Screen.Rand.Next(Settings.PossiblePickups.Count);
						Screen.SpawnPickup(Settings.PossiblePickups[pickupIndex],
							new Microsoft.Xna.Framework.Vector3(position.X, position.Y, 0));
					}
				}
			}
		}

		/// <summary>
		/// Thrust and spawn-ball emitters stop after their particle Duration plus 0.1 s, so live
		/// particles fade out. The health bar is hidden right away.
		/// </summary>
		protected void PreDeactivate()
		{
			foreach (var emitter in ThrustEmitters)
			{
				emitter.Deactivate(emitter.system.Settings.Duration + 0.1f);
				emitter.EnableEmitter(false);
			}

			if (SpawnBallEmitter != null)
			{
				SpawnBallEmitter.Deactivate(SpawnBallEmitter.system.Settings.Duration + 0.1f);
			}

			HealthBar.Deactivate();
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			// Setting this again means the next activation goes back through the delayed two-pass
			// spawn in OnActivate.
			isActivateDelayed = true;

			// Making sure the thrust sound is stopped
			if (ThrustSound != null && ThrustSound.IsPlaying)
			{
				ThrustSound.Stop(Arands.Core.AudioStopOptions.Immediate);
				ThrustSound = null;
			}
		}

		protected override void InitCharacter()
		{
			character = Arands.Core.Engine.Instance.Content.LoadFromData<Arands.Core.Character>(Settings.CharacterContent, true);
			character.ContentPath = Settings.CharacterContent;
			character.Initialize();

			RegisterTextures();

			character.SetAnim("Idle");
			character.CurrentAnim.Play();

			// Hit and Die animations are optional. A missing Hit means no hit animation plays, and
			// a missing Die makes Kill deactivate immediately.
			if (character.Anims.ContainsKey("Hit"))
			{
				animHit = character.Anims["Hit"];
			}

			if (character.Anims.ContainsKey("Die"))
			{
				animDie = character.Anims["Die"];
			}
		}

		protected override void OnActivate(Arands.GameState.GameScreen parentScreen)
		{
			// Activating for the first time, so pass off to the delay command
			if (isActivateDelayed)
			{
				isActivateDelayed = false;

				delayedActivate.TimeLeft = delayedActivate.DelayTime;
				Screen.Commands.Add(delayedActivate);

				delayedDistort.TimeLeft = delayedDistort.DelayTime;
				Screen.Commands.Add(delayedDistort);
			}
			else
			{
				// spawnTime starts the 2-second no-contact window in ShipCollisionEvent.
				spawnTime = Screen.TotalTimeInLevel;
				if (Screen.Rand.NextDouble() < 0.5)
				{
					StateMachine.SetState(STATE_PATROL);
				}
				else
				{
					StateMachine.SetState(STATE_FLY);
				}

				// initialRound is fixed at the first real spawn, so the period shrinks with rounds
				// survived since then. Example: InitialPeriod 10, ReducePeriodPerRound 1,
				// PerPlayerReducePeriod 2, three rounds later and two players give 10 - 3 - 2 = 5.
				// That stays 5 if MinimumPeriod is 4, or becomes 6 if MinimumPeriod is 6.
				if (initialRound == -1)
					initialRound = Screen.CurrentRound;
				maxTime = Settings.InitialPeriod - (Screen.CurrentRound - initialRound) * Settings.ReducePeriodPerRound
					- (Screen.Players.Count - 1) * Settings.PerPlayerReducePeriod;

				maxTime = System.Math.Max(maxTime, Settings.MinimumPeriod);

				// Example: 1000 base HP plus PerPlayerExtraHP 250 with three players in
				// GameSettings gives 1500.
				HitPointsMax = Settings.HitPointsMax + Settings.PerPlayerExtraHP * (GameSettings.Instance.Players.Count - 1);

				HitPoints = HitPointsMax;

				HasSpawned = true;

				// decisionTimer starts somewhere in [0, DecisionDelay). spawnTimer starts
				// negative: with InitialPeriod 10 it falls between -5 and -1.
				decisionTimer = (float)Screen.Rand.NextDouble() * Settings.DecisionDelay;
				spawnTimer = -1 - (float)Screen.Rand.NextDouble() * Settings.InitialPeriod * 0.4f;

				base.OnActivate(parentScreen);

				Arands.Core.Engine.Instance.Audio.Play(Settings.SpawnSound);

				ActivateParticles(parentScreen);

				// And reset some other stuff
				PhysicsObject.Elements[0].Body.Rotation = 0;
				// Rotation is reset to 0 and the moment of inertia is made infinite, so the body
				// stays upright whatever torques act on it.
				PhysicsObject.Elements[0].Body.MomentOfInertia = float.MaxValue;
				PhysicsObject.Elements[0].Enabled = true;

				// The health bar starts 2000 units to the left of its anchor when it is activated.
				HealthBar.Offset = new Microsoft.Xna.Framework.Vector2(-2000, 0);
				HealthBar.Activate(hudScreen);
			}
		}

		protected virtual void ActivateParticles(Arands.GameState.GameScreen parentScreen)
		{
			var aPos = PhysicsObject.Elements[0].Body.Position;
			// Emitters are activated in place with emission switched off. The thrust emitter sits
			// 0.8 below the body and the spawn ball at AlienSpawnYOffset.
			if (ThrustEmitters.Count > 0)
			{
				ThrustEmitters[0].Position = new Microsoft.Xna.Framework.Vector3(aPos.X, aPos.Y - 0.8f, 0);
				ThrustEmitters[0].Activate(parentScreen);
				ThrustEmitters[0].EmitEnabled = false;
			}

			if (SpawnBallEmitter != null)
			{
				SpawnBallEmitter.Position = new Microsoft.Xna.Framework.Vector3(aPos.X, aPos.Y + Settings.AlienSpawnYOffset, 0);
				SpawnBallEmitter.Activate(parentScreen);
				SpawnBallEmitter.EmitEnabled = false;
			}
		}

		public void Unspawn(float time)
		{
			// The guard stops repeated calls from stacking effects or deactivations while a
			// countdown is already running. The body is disabled at once and the component
			// deactivates after the given time.
			if (IsActivated && !countingDownToDeactivate)
			{
				TriggerDistort();
				PhysicsObject.Elements[0].Body.Enabled = false;
				PreDeactivate();
				base.Deactivate(time);
				Arands.Core.Engine.Instance.Audio.Play(Settings.SpawnSound);
			}
		}

		protected virtual void UpdateParticlePositions(Microsoft.Xna.Framework.Vector2 pos)
		{
			// Keeps the thrust emitter 0.8 below the given position, the same offset
			// ActivateParticles uses.
			if (isActivated && ThrustEmitters.Count > 0)
			{
				ThrustEmitters[0].Position = new Microsoft.Xna.Framework.Vector3(pos.X, pos.Y - 0.8f, 0);
			}
		}

		protected override void InitStateMachine()
		{
			// The order of AddState sets each state's id, and those ids must match the STATE_
			// constants.
			StateMachine = new Arands.Fsm.FSMachine();

			StateMachine.AddState(new StatePatrol(this));
			StateMachine.AddState(new StateFly(this));
			StateMachine.AddState(new StateDead(this));

			StateMachine.SetState(STATE_PATROL);
		}

		#region Fields

		protected float deathDebrisDelay = 1.2f;

		int initialRound = -1;

		protected System.Collections.Generic.List<Arands.Core.ComponentParticleEmitter> ThrustEmitters = new System.Collections.Generic.List<Arands.Core.ComponentParticleEmitter>();
		protected bool canPlayHitAnim = true;
		int visiblePointId = -1;

		internal bool isActivateDelayed = true;


		Microsoft.Xna.Framework.Vector2 aimDirn = Microsoft.Xna.Framework.Vector2.Zero;
		#endregion

		#region States

		class StateGuard : Throng.EntityState
		{
			public StateGuard(Throng.ThrongEntity es)
				: base(es)
			{
			}
		}

		class StatePatrol : Throng.EntityState
		{
			public StatePatrol(Throng.ThrongEntity es)
				: base(es)
			{
			}

			public override void Update()
			{
				base.Update();

				var enemyShip = (Throng.EnemyShip)entity;
			}
		}

		protected class StateFly : Throng.EntityState
		{
			/// <summary>
			/// Only flyForce has an initializer, (0, 1). hoverForce stays zero until
			/// EnemyShip.Initialize sets it.
			/// </summary>
			internal Microsoft.Xna.Framework.Vector2 hoverForce, flyForce = new Microsoft.Xna.Framework.Vector2(0, 1f);

			public StateFly(Throng.ThrongEntity es)
				: base(es)
			{
			}

			public override void Update()
			{
				base.Update();

				var yForce = flyForce;
				// The added term 2 + 2·sin(t) swings between 0 and 4, so the default flyForce of
				// (0, 1) pushes upward by 1 to 5, on top of hoverForce cancelling gravity.
				yForce.Y += 2 + 2 * (float)System.Math.Sin((Arands.Core.Engine.Instance.TimeTotal % Microsoft.Xna.Framework.MathHelper.TwoPi));
				entity.PhysicsObject.Elements[0].Body.ApplyForce(hoverForce + yForce);
			}
		}

		class StateDead : Throng.EntityState
		{
			public StateDead(Throng.ThrongEntity es)
				: base(es)
			{
			}
		}
		#endregion
	}


	/// <summary>
	/// Base state that drives one character animation. By default it looks up an animation named
	/// after the state's own class, so StatePatrol plays "StatePatrol" unless AnimSettings.AnimName
	/// is set.
	/// </summary>
	public class EntityState : Arands.Fsm.FState
	{
		protected Throng.ThrongEntity entity;

		protected Arands.Core.Anim anim;
		public AnimPlaySettings AnimSettings = new AnimPlaySettings();

		public EntityState(Throng.ThrongEntity e)
		{
			entity = e;
		}

		public override void Initialize()
		{
			// If the character has no animation with that name, anim keeps whatever value it had,
			// which is null on first use, and the hooks below do nothing.
			if (entity.character != null)
			{
				if (AnimSettings.AnimName == null)
				{
					AnimSettings.AnimName = this.GetType().Name;
				}
				if (entity.character.Anims.ContainsKey(AnimSettings.AnimName))
					anim = entity.character.Anims[AnimSettings.AnimName];
			}
			else
				anim = null;
		}

		public override void Update()
		{
			if (anim != null)
				anim.Update(Arands.Core.Engine.Instance.TimeDelta);
		}

		public override void OnEnter(Arands.Fsm.FState lastState)
		{
			if (anim != null)
			{
				// With ResetOnEnter, the animation restarts by playing or rewinding according to
				// AnimPlayMode. Without it, only the play mode changes and the current position is
				// kept.
				if (AnimSettings.ResetOnEnter)
				{
					if (AnimSettings.AnimPlayMode == Arands.Core.AnimPlayMode.Play)
						anim.Play();
					else if (AnimSettings.AnimPlayMode == Arands.Core.AnimPlayMode.Rewind)
						anim.Rewind();
				}
				else
				{
					anim.PlayMode = AnimSettings.AnimPlayMode;
				}

				anim.LoopMode = AnimSettings.AnimLoopMode;
			}
		}

		/// <summary>
		/// Leaving a state pauses its animation, so Update stops advancing it.
		/// </summary>
		public override void OnExit(Arands.Fsm.FState newState)
		{
			if (anim != null)
				anim.Pause();
		}
	}
}
