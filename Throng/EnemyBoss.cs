/*
 * A boss enemy built on EnemyShip that can carry a shield, which must be worn down before ordinary
 * damage lands. It also has a HUD bar for that shield, two thrust emitters and an eye entity that
 * is released when it dies. Initialize builds the shield bar and routes the second geom's
 * collisions to BossBellyCollisionEvent only when Settings.ShieldMaxHP is above zero. OnActivate
 * resets the shield and registers a visible point, which OnDeactivate removes. Shield contacts and
 * DoDamage share invulnerableUntil, so each accepted hit opens a short window in which both paths
 * ignore further hits.
 */
using System;
using Microsoft.Xna.Framework;
using Arands.Core;
using Arands.GameState;
using Arands.Physics;
using FarseerGames.FarseerPhysics.Collisions;

namespace Throng
{
	public class EnemyBoss : EnemyShip
	{
		/// <summary>
		/// Set by ApplySettings with an "as" cast, so it is null when the settings object is of
		/// another type.
		/// </summary>
		public EnemyBossSettings Settings;
		
		protected double nextShootTime;
		protected double endPatternTime;
		protected double startPatternTime;
		protected AttackPattern currentAttack;
		protected int attackId;
		protected AnimEntity eyeEntity;
		
		/// <summary>
		/// A shieldless boss starts with isShieldDown true, so DoDamage accepts hits at once and
		/// the health bar is shown from activation.
		/// </summary>
		bool hasShield = false;		
		bool isShieldDown = false;
		
		/// <summary>
		/// Each Cat3 contact removes 20, and the shield breaks only when the value goes below zero.
		/// With ShieldMaxHP 100 the first five contacts leave 80, 60, 40, 20 and 0, and the sixth
		/// breaks it.
		/// </summary>
		float shieldHP;
		LevelBarSprite ShieldBar;
		
		CharacterBone boneEye;
		CharacterBone boneBase;
		float eyeRotTarget;
		
		Player targetPlayer;
		protected double changeTargetPlayerTime;
		private Anim animShieldHit;
		private Anim animShieldDown;
		private Anim animAttack;
		private Anim animAttackBombs;
		private Anim animFlashRed;
		
		/// <summary>
		/// Level time before which shield contacts are cancelled and DoDamage refuses damage.
		/// </summary>
		double invulnerableUntil;
		
		public override void ApplySettings(ComponentSettings settings)
		{
			base.ApplySettings(settings);
			Settings = settings as EnemyBossSettings;
		}
		
		protected override void OnActivate(GameScreen parentScreen)
		{
			// Cleared on every activation so that a boss reused after Kill can take damage again.
			isEnding = false;
			
			// A delayed activation runs only the base class. The shot timer, visible point and
			// shield reset are skipped for that call.
			if (isActivateDelayed)
			{
				base.OnActivate(parentScreen);
				return;
			}
			
			base.OnActivate(parentScreen);
			
			// First shot falls a random time between ShootIntervalMin and ShootIntervalMax from
			// now. For example, min 2, max 4 and a roll of 0.25 give now + 2.5.
			nextShootTime = Screen.TotalTimeInLevel + MathHelper.Lerp(Settings.ShootIntervalMin,
				Settings.ShootIntervalMax, (float)Screen.Rand.NextDouble());
			
			// Tracks the main body. OnDeactivate removes every entry whose TrackBody is this body.
			Screen.VisiblePoints.Add(new LevelScreen.VisiblePoint(this.PhysicsObject.Elements[0].Body));
			
			hasShield = Settings.ShieldMaxHP > 0;
			
			shieldHP = Settings.ShieldMaxHP;
			
			isShieldDown = !hasShield;
			
			if (hasShield)
			{
				// Parks the shield bar far off to the left at activation.
				ShieldBar.Offset = new Vector2(-2000, 0);
				this.ShieldBar.Activate(hudScreen);
	
			}
			
			// The health bar appears only once the shield is gone. BossBellyCollisionEvent turns
			// it on when the shield breaks.
			HealthBar.Visible = isShieldDown;
		}
		
		protected override void InitializeParticles()
		{
			// Both emitters come from the same settings. ActivateParticles and
			// UpdateParticlePositions address them as index 0 and 1, so two must be added in this
			// order.
			ParticleEmitterSettings s = new ParticleEmitterSettings(Settings.ParticlesThrust);
			ComponentParticleEmitter e = s.CreateComponent(ParentScreen) as ComponentParticleEmitter;
			e.ParentScreen = ParentScreen;
			e.Initialize();
			ThrustEmitters.Add(e);
			e = s.CreateComponent(ParentScreen) as ComponentParticleEmitter;
			e.ParentScreen = ParentScreen;
			e.Initialize();
			ThrustEmitters.Add(e);
		}
		
		protected override void ActivateParticles(GameScreen parentScreen)
		{
			Vector2 pos = this.PhysicsObject.Elements[0].Body.position;
			
			// Left and right emitters sit at (-2.4, -4) and (+3.2, -4) from the body.
			// UpdateParticlePositions must keep the same offsets, and emission starts switched
			// off.
			ThrustEmitters[0].Position = new Vector3(pos.X - 2.4f, pos.Y - 4f, 0);
			ThrustEmitters[0].Activate(parentScreen);
			ThrustEmitters[0].EmitEnabled = false;
			
			ThrustEmitters[1].Position = new Vector3(pos.X + 3.2f, pos.Y - 4f, 0);
			ThrustEmitters[1].Activate(parentScreen);
			ThrustEmitters[1].EmitEnabled = false;
		}
		
		protected override void UpdateParticlePositions(Vector2 pos)
		{
			if (isActivated)
			{
				ThrustEmitters[0].Position = new Vector3(pos.X - 2.4f, pos.Y - 4f, 0);
				ThrustEmitters[1].Position = new Vector3(pos.X + 3.2f, pos.Y - 4f, 0);
			}
		}
		
		public override void Initialize()
		{
			drawType = DrawType.DrawEntities;
			base.Initialize();
			
			((EnemyShip.StateFly)StateMachine.States[STATE_FLY]).hoverForce *= 2f;
			
			// Kill uses these two bone offsets to place the eye entity.
			boneEye = character.FindBone("Eye");
			boneBase = character.FindBone("Base");
			
			hasShield = Settings.ShieldMaxHP > 0;
			
			if (hasShield)
			{
				LevelBarSettings s = new LevelBarSettings();
	            s.TextureName = "UI/ui_sheet";
				s.BorderTextureName = "UI/ui_sheet";
	            s.UVRect = SpriteSheetUtils.GetUVRect(Engine.Instance.Content,
	            	"UI/ui_sheet", "UI/ui_sheet_def", "BarGradientHorizontal");
				s.BorderUVRect = SpriteSheetUtils.GetUVRect(Engine.Instance.Content,
	            	"UI/ui_sheet", "UI/ui_sheet_def", "BarGradientHorizontalBorder");
	            s.Position = Vector2.Zero;
				// Bar width grows by 1/10000 per point of HitPointsMax, not ShieldMaxHP, and is
				// capped at 0.5. For example, 3000 HP gives 0.3 and 8000 HP gives 0.5.
				s.Size = new Vector2(Math.Min(0.5f, this.Settings.HitPointsMax / 10000f), 0.015f);
	            s.Pivot = new Vector2(0, 1);
				s.Tint = Color.Aquamarine;
	            ShieldBar = (LevelBarSprite)s.CreateComponent(hudScreen);
	            this.ShieldBar.Initialize();
				
				// Requires the physics element to have at least two geoms. Only the second one
				// drives shield hits.
				PhysicsObject.Elements[0].Geoms[1].OnCollision = BossBellyCollisionEvent;
			}
			
			AnimEntitySettings eyeSettings = new AnimEntitySettings();
            eyeSettings.CharacterFile = Settings.EyeCharFile;
            // Created and initialized here, but positioned and activated only in Kill.
            eyeEntity = (AnimEntity)eyeSettings.CreateComponent(this.ParentScreen);
			eyeEntity.Initialize();
		}
		
		protected override void InitCharacter()
		{
			character = Engine.Instance.Content.LoadFromData<Character>(
				Settings.CharacterContent, true);
            character.ContentPath = Settings.CharacterContent;
            character.Initialize();
			
			RegisterTextures();
			
			// Starts Idle from time zero so the first frame is deterministic.
			character.SetAnim("Idle");
			
			character.CurrentAnim.Time = 0;
			
			//grab anims
			character.Anims.TryGetValue("ShieldHit", out animShieldHit);
			// TryGetValue leaves any missing anim null. SwitchAnimTo and DoDamage both check for
			// null before playing.
			character.Anims.TryGetValue("ShieldDown", out animShieldDown);
			character.Anims.TryGetValue("Attack", out animAttack);
			character.Anims.TryGetValue("AttackBombs", out animAttackBombs);
			character.Anims.TryGetValue("FlashRed", out animFlashRed);
			
			character.Anims.TryGetValue("Hit", out animHit);
			character.Anims.TryGetValue("Die", out animDie);
			
		}
		
		/// <summary>
		/// Forces the playing anim to its end before switching. With a null target the current anim
		/// is still ended but nothing new starts.
		/// </summary>
		private void SwitchAnimTo(Anim a)
		{
			if (character.CurrentAnim != null)
				character.CurrentAnim.Time = character.CurrentAnim.Duration;
			
			if (a == null) return;
			
			character.CurrentAnim = a;
			a.Play();
		}
		
		/// <summary>
		/// Returning true lets the contact resolve normally. Returning false, as in the
		/// invulnerable window, cancels this contact in the physics step.
		/// </summary>
		private bool BossBellyCollisionEvent(Geom geometry1, Geom geometry2, ContactList contactList)
		{
			// Without a shield, or once it is down, the belly behaves as an ordinary solid geom.
			if (!hasShield || isShieldDown) return true;
			
			if (Screen.TotalTimeInLevel < invulnerableUntil)
				return false;
			

			// Only geoms in collision category Cat3 wear the shield. Other contacts pass through
			// unchanged.
			if (((geometry2.CollisionCategories & CollisionCategory.Cat3) != 0))
			{
				shieldHP -= 20;
				
				if (shieldHP < 0)
				{
					isShieldDown = true;
					shieldHP = 0;
					
					HealthBar.Visible = true;
					
					// Clamped to zero first so the shield value never stays negative once broken.
					SwitchAnimTo(animShieldDown);
				}
				else
				{
					SwitchAnimTo(animShieldHit);
				}
				
				// A 0.3 second window follows each shield hit. During it contacts are cancelled
				// rather than just ignored.
				invulnerableUntil = Screen.TotalTimeInLevel + 0.3f;
			}
			
			return true;
		}
		
		public override bool DoDamage(float hitPoints, ThrongEntity damager)
		{
			//don't do damage until shield is down
			if (isEnding || !isShieldDown || Screen.TotalTimeInLevel < invulnerableUntil ||
				damager == this)
				return false; 
			
			// The red flash is started only when its play mode is not Loop.
			if (animFlashRed != null)
				if (animFlashRed.PlayMode != AnimPlayMode.Loop)
					animFlashRed.Play();
			
			// Set before base.DoDamage, so any hit reaching the base class starts a 0.5 second
			// window.
			invulnerableUntil = Screen.TotalTimeInLevel + 0.5f;
			
			bool result = base.DoDamage(hitPoints, damager);
			
			this.returnToIdleCountDown = -1;
			
			return result;
		}
		
		protected double deathTime;
		protected int deathCounter;
		protected bool isEnding;
		
		public override void Kill()
		{
			// Assumes the boss lives on a PlayingScreen. The cast result is used without a check.
			PlayingScreen s = Screen as PlayingScreen;
			s.CurrentState = PlayingScreenState.WaitingForNextRound;
			// The round ends 5 seconds after death for a shielded boss and 15 seconds after for
			// one without.
			s.EndTime = s.TotalTimeInLevel + (this.hasShield ? 5 : 15);
		
			isEnding = true;
			
			deathTime = Screen.TotalTimeInLevel;
            deathCounter = -1;
			
			// The eye appears at the body position plus the Eye and Base bone offsets added
			// together.
			eyeEntity.PhysicsObject.SetPosition(boneEye.Offset + boneBase.Offset + PhysicsObject.Elements[0].Body.Position);
			eyeEntity.Activate(Screen);
			
			base.Kill();
			
			// Clearing countingDownToDeactivate lets UnspawnBoss pass its guard and schedule a 3.5
			// second deactivation with the warp effect.
			if (this.Settings.WarpOut)
			{
				this.countingDownToDeactivate = false;
				UnspawnBoss(3.5f);
			}
		}
		
		public void UnspawnBoss(float time)
		{
			// Does nothing when inactive or when a timed deactivation is already counting down, so
			// the warp and sound play once per countdown.
			if (IsActivated && !countingDownToDeactivate)
			{
	            Screen.SpawnParticles(ParticleType.Spawn, this.Position, Vector2.Zero, time);
	
				Screen.ActivateWarpDistortion(new Vector3(PhysicsObject.Elements[0].Body.Position, 0) +
	                new Vector3(0, 1.1f, 0), new Vector2(3f, 3f), 4f, true);
	
				// The body is disabled so it stops colliding while the timed deactivation runs.
				PhysicsObject.Elements[0].Body.Enabled = false;
				
				PreDeactivate();
	            this.Deactivate(time);
				Engine.Instance.Audio.Play(Settings.SpawnSound); 
			}
		}
		
		protected override void OnDeactivate()
		{
			
			// Walks backwards so RemoveAt does not shift unvisited entries. Every entry tracking
			// this body is removed, duplicates included.
			for (int i = Screen.VisiblePoints.Count - 1; i >= 0; i--)
			{
				if (Screen.VisiblePoints[i].TrackBody == PhysicsObject.Elements[0].Body)
				{
					Screen.VisiblePoints.RemoveAt(i);
					
				}
			}
			
			// ShieldBar exists only when a shield was configured in Initialize.
			if (hasShield)
				ShieldBar.Deactivate();
			
			base.OnDeactivate();
		}

		protected override void TriggerDistort()
		{
			// Same centre offset and size as the warp in UnspawnBoss, with 2f in place of 4f.
			Screen.ActivateWarpDistortion(new Vector3(PhysicsObject.Elements[0].Body.Position, 0) +
	                new Vector3(0, 1.1f, 0), new Vector2(3f, 3f), 2f, true);
		}
	}
	
}
