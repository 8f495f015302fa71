/*
 * Runs a player-controlled entity: it loads the character and its weapon lists, keeps one current
 * weapon and one current special weapon able to fire, refills ammo from pickups, records damage
 * and kills into level statistics, and registers per-player input mappings. Initialize must run
 * before the other members, because it builds Stats and the weapon lists that they index. Kills
 * made while alive are buffered in a KillAccumulator. That buffer is flushed into Stats by
 * OnKillsApplied when a kill comes from a different weapon, or from Update once half a second
 * passes without a new kill.
 */
using System;
using System.Collections.Generic;
using Arands.Core;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Throng
{

	public class Player : ThrongEntity
	{	

		public const int PST_WALK = 0;
		public const int PST_JUMP = 1;
		public const int PST_FALL = 2;
		public const int PST_CLIMB = 3;
		public const int PST_SHOOT = 4;
		public const int PST_IDLE = 5;

		// --------------------------------------------
		//
		//			Settings
		//
		// --------------------------------------------

		public string CharacterFile;

		public int CharacterId = 0;
		public int ControllerIndex;
		public int PlayerNumber = 0;

		/// <summary>
		/// Assigned only in the keyboard branch of SetupButtonMappings; with a gamepad they keep
		/// their null default.
		/// </summary>
		internal Keys[] aimKeys;
		internal Keys[] moveKeys;
		
		// --------------------------------------------
		//
		//			Internal State
		//
		// --------------------------------------------

		public List<Weapon> Weapons = new List<Weapon>();
		public List<Weapon> SpecialWeapons = new List<Weapon>();
		/// <summary>
		/// Indexes Weapons and also Stats.Weapons, because Initialize gives each weapon a WeaponId
		/// equal to its position in the list.
		/// </summary>
		internal int currentWeaponId;
		internal int currentSpecialWeaponId;

		/// <summary>
		/// Buffers a burst of kills from one weapon so that they can be credited together and
		/// checked for a combo. Reset leaves Pos and LastKillTime as they were; clearing Active is
		/// what makes Update ignore them.
		/// </summary>
		protected class KillAccumulator
		{
			public Vector2 Pos;
			public int WeaponId = 0;
			public int KillsMinor = 0;
			public int KillsMajor = 0;
			public double LastKillTime;
			public bool Active = false;

			public void Reset()
			{
				KillsMinor = 0;
				KillsMajor = 0;
				Active = false;
				WeaponId = 0;
			}
		}


		public class PlayerState : EntityState
		{
			protected Player player;

			public PlayerState(Player p)
				: base(p)
			{
				player = p;
			}
		}

		protected static int playerCollisionGroup = 100;
		public PlayerLevelStatistics Stats;
		protected KillAccumulator killTracker = new KillAccumulator();
		
		internal FarseerGames.FarseerPhysics.Dynamics.Body bodyBody;
		internal FarseerGames.FarseerPhysics.Collisions.Geom geomBody;
		internal Arands.Core.CharacterBone boneWeapon;

		public int CollisionGroup = 0;
		internal PlayerSettings settings;

		// ----------------------------------------

		protected internal float currentAimAmount = 0;
		protected internal float currentMoveAmount = 0;
		protected internal Vector2 currentMoveDirn = Vector2.UnitX;
		protected internal Vector2 currentAimDirn = Vector2.UnitX;

		protected Vector2 initWeaponPivot;
		protected Vector2 initWeaponOffset;


		public int CurrentWeaponId { get { return currentWeaponId; } }

		/// <summary>
		/// No bounds check: this relies on Initialize having loaded at least one weapon.
		/// </summary>
		public Weapon CurrentWeapon
		{
			get { return Weapons[currentWeaponId]; }
		}
		public Weapon CurrentSpecialWeapon
		{
			// Returns null rather than throwing when the player has no special weapons.
			get { if ( SpecialWeapons.Count == 0 ) return null; return SpecialWeapons[currentSpecialWeaponId]; }
		}

		/// <summary>
		/// Returns the first weapon in list order whose runtime type is T or derives from it, or
		/// null if there is none; SpecialWeapons is not searched.
		/// </summary>
		public T GetWeapon<T>()
			where T : Weapon
		{
			foreach (var w in Weapons)
			{
				var v = w as T;
				if (v != null)
					return v;
			}
			return default(T);
		}

		public PlayerSettings Settings
		{
			get { return settings; }
			set { settings = value; }
		}
		
		internal float timeLeftInvulnerable = 0;
		
		public Vector2 Velocity
		{
			get { return bodyBody.LinearVelocity; }
		}

		public virtual Vector2 AttachPos
		{
			get { return new Vector2(Position.X, Position.Y); }
		}

		public virtual Vector2 AttachPosSecondary
		{
			get { return new Vector2(Position.X,Position.Y); }
		}

		public Vector2 CurrentAimDirection
		{
			get { return currentAimDirn; }
			set { currentAimDirn = value; }
		}

		/// <summary>
		/// weaponId must be a valid index into Stats.Weapons, which Initialize sizes from the count
		/// of settings.Weapons.
		/// </summary>
		public void RegisterDamageDone(int weaponId, float damageDone)
		{
			Stats.AllWeapons.DamageDone += damageDone;
			Stats.Weapons[weaponId].DamageDone += damageDone;
		}

		/// <summary>
		/// While the player is dead, the kill goes straight into Stats and skips the combo buffer.
		/// While alive, a kill from a new weapon first flushes the old burst: two kills with weapon
		/// 0 followed by one with weapon 1 credit 2 to weapon 0, and the buffer restarts at 1 for
		/// weapon 1. When the buffer is idle, that flush adds zeros and only resets it.
		/// </summary>
		public void RegisterKillMinor(int weaponId, Vector2 pos, float damageDone)
		{
			Stats.AllWeapons.DamageDone += damageDone;
			Stats.Weapons[weaponId].DamageDone += damageDone;
			// ragdoll can get hit after they're dead; just award 
			if (!isAlive)
			{
				Stats.AllWeapons.KillsMinor++;
				Stats.Weapons[weaponId].KillsMinor++;
				return;
			}

			if ( killTracker.WeaponId != weaponId )
				OnKillsApplied();
			
			killTracker.WeaponId = weaponId;
			killTracker.KillsMinor++;
			killTracker.LastKillTime = screen.TotalTimeInLevel;
			killTracker.Pos = pos;
			killTracker.Active = true;
		}

		/// <summary>
		/// Same flow as RegisterKillMinor, but it counts into KillsMajor.
		/// </summary>
		public void RegisterKillMajor(int weaponId, Vector2 pos, float damageDone)
		{
			Stats.AllWeapons.DamageDone += damageDone;
			Stats.Weapons[weaponId].DamageDone += damageDone;

			// ragdoll can get hit after they're dead; just award 
			if (!isAlive)
			{
				Stats.AllWeapons.KillsMajor++;
				Stats.Weapons[weaponId].KillsMajor++;
				return;
			}

			if ( killTracker.WeaponId != weaponId )
				OnKillsApplied();
			
			killTracker.WeaponId = weaponId;
			killTracker.KillsMajor++;
			killTracker.LastKillTime = screen.TotalTimeInLevel;
			killTracker.Pos = pos;
			killTracker.Active = true;

			if ( !isAlive )
				OnKillsApplied();
		}

		/// <summary>
		/// Moves the playing animation to its end before replacing it. If a is null, the old
		/// animation is still ended but nothing new plays.
		/// </summary>
		protected void SwitchAnimTo(Anim a)
		{
			if (character.CurrentAnim != null)
				character.CurrentAnim.Time = character.CurrentAnim.Duration;
			if (a == null)
				return;
			character.CurrentAnim = a;
			a.Play();
		}

		/// <summary>
		/// Ignores ids that are out of range or already current, so the previous weapon can always
		/// be disarmed. Only the current weapon keeps CanFire set. If the new weapon has an equip
		/// animation, it is played.
		/// </summary>
		public void SetWeaponId(int newId)
		{
			if (newId >= 0 && newId < Weapons.Count && newId != currentWeaponId)
			{
				CurrentWeapon.CanFire = false;
				currentWeaponId = newId;
				var w = CurrentWeapon;
				w.CanFire = true;

				if (w.SetWeaponAnim != null)
				{
					SwitchAnimTo(w.SetWeaponAnim);
				}
			}
		}

		/// <summary>
		/// Same rule for special weapons; Initialize arms the first one.
		/// </summary>
		public void SetSpecialWeaponId(int newId)
		{
			if (newId >= 0 && newId < SpecialWeapons.Count && newId != currentSpecialWeaponId)
			{
				CurrentSpecialWeapon.CanFire = false;
				currentSpecialWeaponId = newId;
				CurrentSpecialWeapon.CanFire = true;
			}
		}

		/// <summary>
		/// Only the first weapon whose PickupType matches is considered. If it is already full, the
		/// pickup is refused exactly as if no weapon matched. Ammo is clamped to the maximum: Ammo
		/// 8, amount 5, AmmoMax 10 gives 10. A refilled weapon that is not current is either
		/// switched to or announced on the HUD, depending on the game option.
		/// </summary>
		public bool PickupWeapon(PickupType type, int amount)
		{
			// find a matching weapon and fill it up!
			for (int i=0; i<Weapons.Count; i++)
			{
				if (type == Weapons[i].Settings.PickupType)
				{
					if (Weapons[i].Ammo == Weapons[i].Settings.AmmoMax)
						return false;
					Weapons[i].Ammo = Math.Min(Weapons[i].Ammo + amount, Weapons[i].Settings.AmmoMax);
					if (i != currentWeaponId)
					{
						if (GameSettings.Instance.Options.Auto_Change_Weapon)
							SetWeaponId(i);
						else
							screen.Hud.DisplayStickWeaponSelect();
					}
					return true;

				}
			}
			return false;
		}

		/// <summary>
		/// Starts the character on the first frame of "Idle", so bone positions are read from a
		/// known pose.
		/// </summary>
		protected override void InitCharacter()
		{
			character = Arands.Core.Engine.Instance.Content.LoadFromData<Character>(CharacterFile);
			character.ContentPath = CharacterFile;
			character.Initialize();
			RegisterTextures();
			character.SetAnim("Idle");
			character.CurrentAnim.Time = 0;	// make sure we're at the start so we don't monkey with our bone assignments
		}

		/// <summary>
		/// Calls run in this order: base setup, then hit points, then Stats, which is sized to the
		/// weapon list so weapon ids line up. Weapons come next, followed by the state machine, and
		/// the button mappings come last. Weapons[0] requires at least one configured weapon.
		/// Special weapons get no WeaponId.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			HitPoints = Settings.GetHitPointsMax();

			Stats = new PlayerLevelStatistics(settings.Weapons.Count, GameSettings.Instance.CurrentLevelId);

			int count = 0;
			foreach (string w in settings.Weapons)
			{
				var ws = Arands.Core.Engine.Instance.Content.LoadFromData<WeaponSettings>(w);
				Weapon newWeapon = (Weapon)ws.CreateComponent(ParentScreen);
				newWeapon.WeaponId = count;
				newWeapon.Holder = this;
				newWeapon.Initialize();
				Weapons.Add(newWeapon);
				count++;
			}
			Weapons[0].CanFire = true;

			// Special weapons
			foreach (string w in settings.SpecialWeapons)
			{
				var ws = Arands.Core.Engine.Instance.Content.LoadFromData<WeaponSettings>(w);
				Weapon newSpecialWeapon = (Weapon)ws.CreateComponent(ParentScreen);
				newSpecialWeapon.Holder = this;
				newSpecialWeapon.Initialize();
				SpecialWeapons.Add(newSpecialWeapon);
			}
			if (SpecialWeapons.Count > 0)
				SpecialWeapons[0].CanFire = true;
			currentWeaponId = 0;
			
			InitStateMachine();
			SetupButtonMappings();
		}

		/// <summary>
		/// Wraps forward: with 3 weapons and current id 2, the search starts at 0. A weapon is
		/// skipped only if it uses ammo (AmmoMax above 0) and has none left. If the search comes
		/// back to the current weapon, SetWeaponId does nothing.
		/// </summary>
		public void WeaponNext()
		{
			int i = (currentWeaponId + 1) % Weapons.Count;
			// search forward skipping any weapons that are out of ammo *and* that use ammo
			while ((Weapons[i].Ammo <= 0) && (Weapons[i].Settings.AmmoMax > 0))
				i = (i + 1) % Weapons.Count;
			SetWeaponId(i);
		}

		public void WeaponPrevious()
		{
			// Count is added before subtracting 1 because C# % keeps the sign of a negative
			// operand. With current 0 and 3 weapons, (0 + 3 - 1) % 3 gives 2 instead of -1.
			int i = (currentWeaponId + Weapons.Count - 1) % Weapons.Count;
			// search back skipping any weapons that are out of ammo *and* that use ammo
			while ((Weapons[i].Ammo <= 0) && (Weapons[i].Settings.AmmoMax > 0))
				i = (i + Weapons.Count - 1) % Weapons.Count;
			SetWeaponId(i);
		}

		/// <summary>
		/// Commits the buffered burst to the per-weapon and overall totals. A burst of 4 or more
		/// kills counts as a combo: it can raise MaxCombo and shows a multi-kill on the HUD at the
		/// position of the last kill. It is virtual, so derived players can extend it.
		/// </summary>
		protected virtual void OnKillsApplied()
		{
			Stats.AllWeapons.KillsMajor += killTracker.KillsMajor;
			Stats.Weapons[killTracker.WeaponId].KillsMajor += killTracker.KillsMajor;
			Stats.AllWeapons.KillsMinor += killTracker.KillsMinor;
			Stats.Weapons[killTracker.WeaponId].KillsMinor += killTracker.KillsMinor;
			int totalKills = killTracker.KillsMajor + killTracker.KillsMinor;
			if (totalKills > 3)
			{
				Vector3 pos = new Vector3(killTracker.Pos, 0);
				Stats.MaxCombo = Math.Max(Stats.MaxCombo, totalKills);
				screen.Hud.RegisterMultiKill(pos, this, totalKills); 
			}

			killTracker.Reset();
		}

		/// <summary>
		/// Any CharacterId outside 0 to 3 falls back to white.
		/// </summary>
		public Color GetPlayerColour()
		{
			switch (CharacterId)
			{
				case 0:
					return Color.Gold;
				case 1:
					return Color.Red;
				case 2:
					return Color.Blue;
				case 3:
					return Color.Pink;
				default:
					return Color.White;
			}
		}

		/// <summary>
		/// Each new kill restarts the half-second window, measured in level time. For kills at
		/// 10.0, 10.3 and 10.7, the burst of 3 is flushed on the first update after 11.2.
		/// </summary>
		public override void Update()
		{	
			
			base.Update();
			
			// Apply kills

			if (killTracker.Active && (screen.TotalTimeInLevel - killTracker.LastKillTime) > 0.5)
				OnKillsApplied();
		}
		
		/// <summary>
		/// Gives each player a separate block of 1000 keys: player 1's Jump maps to 2000 +
		/// (int)PlayerInput.Jump. Keys stay distinct while the enum values are below 1000.
		/// </summary>
		public int MapBtn(PlayerInput pi)
		{
			return 1000 + 1000 * PlayerNumber + (int)pi;
		}
		
		/// <summary>
		/// A ControllerIndex of 8 takes the keyboard branch. Any other value is treated as a
		/// gamepad index. A single button may appear in several lists.
		/// </summary>
		protected virtual void SetupButtonMappings()
		{
			List<ButtonGeneric> leftMapping       = new List<ButtonGeneric>();
			List<ButtonGeneric> rightMapping      = new List<ButtonGeneric>();
			List<ButtonGeneric> upMapping         = new List<ButtonGeneric>();
			List<ButtonGeneric> downMapping       = new List<ButtonGeneric>();
			List<ButtonGeneric> jumpMapping       = new List<ButtonGeneric>();
			List<ButtonGeneric> shootMapping      = new List<ButtonGeneric>();
			List<ButtonGeneric> priItemMapping    = new List<ButtonGeneric>();
			List<ButtonGeneric> secItemMapping    = new List<ButtonGeneric>();
			List<ButtonGeneric> tau1Mapping       = new List<ButtonGeneric>();
			List<ButtonGeneric> tau2Mapping       = new List<ButtonGeneric>();
			List<ButtonGeneric> tau3Mapping       = new List<ButtonGeneric>();
			List<ButtonGeneric> infoMapping       = new List<ButtonGeneric>();

			// NOTE: the same button can be mapped to multiple actions so that user can for instance use dpad or stick to move

			//------------------------------------
			//Keyboard
			//------------------------------------
			if (ControllerIndex == 8)
			{

				leftMapping.Add(ButtonGeneric.Left);
				rightMapping.Add(ButtonGeneric.Right);
				upMapping.Add(ButtonGeneric.Up);
				downMapping.Add(ButtonGeneric.Down);

				shootMapping.Add(ButtonGeneric.RightShift);
				shootMapping.Add(ButtonGeneric.Space);
				shootMapping.Add(ButtonGeneric.MouseLeft);
				priItemMapping.Add(ButtonGeneric.E);
				priItemMapping.Add(ButtonGeneric.R);
				tau1Mapping.Add(ButtonGeneric.D1);
				tau2Mapping.Add(ButtonGeneric.D2);
				tau3Mapping.Add(ButtonGeneric.D3);
				infoMapping.Add(ButtonGeneric.NumPad0);

				// Aim and move keys are both listed in the order left, right, up, down.
				aimKeys = new Keys[] {Keys.Left, Keys.Right, Keys.Up, Keys.Down};

				moveKeys = new Keys[] {Keys.A, Keys.D, Keys.W, Keys.S};
			
			}
			//------------------------------------
			// XBox
			//------------------------------------
			else
			{
				// Pad A is added to both the jump and the third taunt lists.
				jumpMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.A));

				leftMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.DPadLeft));
				leftMapping.Add(Input.PadButtonToGeneric(ControllerIndex,GamePadButton.LeftThumbstickLeft));

				rightMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.DPadRight));
				rightMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.LeftThumbstickRight));

				upMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.DPadUp));
				upMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.LeftThumbstickUp));

				downMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.DPadDown));
				downMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.LeftThumbstickDown));

				shootMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.RightTrigger));
				shootMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.RightShoulder));

				secItemMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.LeftShoulder));
				priItemMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.LeftTrigger));

				tau1Mapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.B));
				tau2Mapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.X));
				tau3Mapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.A));

				infoMapping.Add(Input.PadButtonToGeneric(ControllerIndex, GamePadButton.Y));
			
			}

			// Each list is stored as an array under this player's key, replacing any earlier
			// mapping. In the keyboard branch the jump and secondary-item lists stay empty, so
			// Jump and WeaponPrev get empty arrays. The primary item button drives WeaponNext and
			// the secondary one drives WeaponPrev.
			Input.ButtonMappings[MapBtn(PlayerInput.Jump)] = jumpMapping.ToArray();
			Input.ButtonMappings[MapBtn(PlayerInput.Left)] = leftMapping.ToArray();
			Input.ButtonMappings[MapBtn(PlayerInput.Right)] = rightMapping.ToArray();
			Input.ButtonMappings[MapBtn(PlayerInput.Up)] = upMapping.ToArray();
			Input.ButtonMappings[MapBtn(PlayerInput.Down)] = downMapping.ToArray();
			Input.ButtonMappings[MapBtn(PlayerInput.ShootA)] = shootMapping.ToArray();
			Input.ButtonMappings[MapBtn(PlayerInput.WeaponNext)] = priItemMapping.ToArray();
			Input.ButtonMappings[MapBtn(PlayerInput.WeaponPrev)] = secItemMapping.ToArray();
			Input.ButtonMappings[MapBtn(PlayerInput.Taunt1)] = tau1Mapping.ToArray();
			Input.ButtonMappings[MapBtn(PlayerInput.Taunt2)] = tau2Mapping.ToArray();
			Input.ButtonMappings[MapBtn(PlayerInput.Taunt3)] = tau3Mapping.ToArray();
			Input.ButtonMappings[MapBtn(PlayerInput.ShowInfo)] = infoMapping.ToArray();
		}

	}
}
