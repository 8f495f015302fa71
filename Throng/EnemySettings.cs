/*
 * Holds the settings shared by enemies and by the ball and fireball variants derived from them.
 * EnemySettings.Read reads the base fields and then the enemy fields in a fixed stream order,
 * including the pickup and debris lists through per-element callbacks; EnemyFireballSettings.Read
 * runs that whole sequence first and appends its trail file and duration. Each reader reuses a
 * supplied instance or creates one, then calls Read, so the override for the instance's actual
 * type decides how much is read.
 */
namespace Throng
{
	using System.Collections.Generic;
	using Arands.Core;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	public class EnemySettings: ComponentSettings
	{
		public string CharacterContent;

		public float HitPointsMax = 100f;

		public float PlayerTouchDamage = 100f;

		/// <summary>
		/// Fields marked optional may be left out of XML content and then keep these initial
		/// values; the unmarked ones, such as HitPointsMax and PerPlayerExtraHP, must be present.
		/// </summary>
		[ContentSerializer(Optional=true)]
		public float MaxSpeed = 4f;

		[ContentSerializer(Optional=true)]
		public float MaxSpeedAbsolute = 9f;

		[ContentSerializer(Optional=true)]
		public float MoveForce = 5f;

		public float PerPlayerExtraHP;

		[ContentSerializer(Optional=true)]
		public EnemyBehaviourType BehaviourType;

		[ContentSerializer(Optional=true)]
		public float SenseRange = 15f;

		[ContentSerializer(Optional=true)]
		public List<PickupType> PossiblePickups;

		[ContentSerializer(Optional=true)]
		public float PickupProbability;

		[ContentSerializer(Optional=true)]
		public float ExtraPerPlayerPickupProbability;

		[ContentSerializer(Optional=true)]
		public int DeathDebrisMaxInstances = 4;

		[ContentSerializer(Optional=true)]
		public string DeathDebrisClassName;

		[ContentSerializer(Optional=true)]
		public List<DebrisSettings> DeathDebris = new List<DebrisSettings>();

		[ContentSerializer(Optional=true)]
		public string AttackSound;

		[ContentSerializer(Optional=true)]
		public string HitSound;

		[ContentSerializer(Optional=true)]
		public string DeathSound1;

		[ContentSerializer(Optional=true)]
		public string DeathSound2;

		[ContentSerializer(Optional=true)]
		public Vector3 Position;

		public override void Read(ContentReader input)
		{
			base.Read(input);
			// The read order here, not the declaration order, is the layout of the stream: for
			// example PerPlayerExtraHP comes right after HitPointsMax although it is declared
			// further down.
			this.CharacterContent = input.ReadString();
			this.HitPointsMax = input.ReadSingle();
			this.PerPlayerExtraHP = input.ReadSingle();
			this.PlayerTouchDamage = input.ReadSingle();
			this.MaxSpeed = input.ReadSingle();
			this.MaxSpeedAbsolute = input.ReadSingle();
			this.MoveForce = input.ReadSingle();
			// Enums in this stream are unsigned 32-bit values cast back to their type.
			this.BehaviourType = (EnemyBehaviourType)input.ReadUInt32();
			this.SenseRange = input.ReadSingle();
			this.PossiblePickups = input.ReadList(ReadPickupType);
			this.PickupProbability = input.ReadSingle();
			this.MaxSpeedAbsolute = input.ReadSingle();
			this.ExtraPerPlayerPickupProbability = input.ReadSingle();
			this.DeathDebrisMaxInstances = input.ReadInt32();
			// Unlike the character content string, the debris class name and the sound names are
			// read with ReadStringNullable.
			this.DeathDebrisClassName = input.ReadStringNullable();
			this.DeathDebris = input.ReadList(ReadDebrisSettings);
			this.AttackSound = input.ReadStringNullable();
			this.HitSound = input.ReadStringNullable();
			this.DeathSound1 = input.ReadStringNullable();
			this.DeathSound2 = input.ReadStringNullable();
			this.Position = input.ReadVector3();
		}

		private PickupType ReadPickupType(ContentReader input)
		{
			return (PickupType)input.ReadUInt32();
		}

		private DebrisSettings ReadDebrisSettings(ContentReader input)
		{
			return input.ReadObject<DebrisSettings>();
		}
	}

	public class EnemySettingsReader : ContentTypeReader<EnemySettings>
	{
		protected override EnemySettings Read(ContentReader input, EnemySettings existingInstance)
		{
			if (existingInstance == null)
			{
				// Creates an EnemyBallSettings rather than a bare EnemySettings, so a new instance
				// carries the ClassName Throng.EnemyBall.
				existingInstance = new EnemyBallSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}

	public class EnemyBallSettings: EnemySettings
	{
		public EnemyBallSettings()
		{
			this.ClassName = "Throng.EnemyBall";
		}
	}

	public class EnemyBallSettingsReader : ContentTypeReader<EnemyBallSettings>
	{
		protected override EnemyBallSettings Read(ContentReader input, EnemyBallSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new EnemyBallSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}

	public class EnemyFireballSettings: EnemyBallSettings
	{
		public EnemyFireballSettings()
		{
			// Runs after the EnemyBallSettings constructor, so this ClassName replaces
			// Throng.EnemyBall.
			this.ClassName = "Throng.EnemyFireball";
		}

		public string TrailParticlesFile;

		public float Duration;

		public override void Read(ContentReader input)
		{
			// The fireball fields follow every EnemySettings field in the stream, so the base must
			// be read first.
			base.Read(input);
			this.TrailParticlesFile = input.ReadString();
			this.Duration = input.ReadSingle();
		}
	}

	public class EnemyFireballSettingsReader : ContentTypeReader<EnemyFireballSettings>
	{
		protected override EnemyFireballSettings Read(ContentReader input, EnemyFireballSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new EnemyFireballSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}
}
