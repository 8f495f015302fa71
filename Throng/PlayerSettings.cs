/*
 * Holds player tuning values and the setup of a player instance. PlayerSettings is not a component
 * setting: its virtual Read takes hit points, move force, maximum speed and aim slowdown as
 * floats, then the weapon and special weapon name lists, and the BallsPlayerSettings reader reuses
 * or creates an instance and calls it. PlayerInstanceSettings ties a character file and controller
 * index to optional settings.
 */
namespace Throng
{
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using Arands.Core;
	using Microsoft.Xna.Framework.Content;

	public class PlayerSettings
	{
		public float HitPointsMax;

		public float MoveForce;

		public float MaxSpeed;

		public float AimSlowdownFactor;

		[ContentSerializer(Optional=true)]
		public List<string> Weapons = new List<string>();

		[ContentSerializer(Optional=true)]
		public List<string> SpecialWeapons = new List<string>();

		/// <summary>
		/// The sound names and profile are excluded from content, so every newly constructed
		/// instance starts with these names and a null profile.
		/// </summary>
		[ContentSerializerIgnore]
		public string HitSound1 = "player_damage_1";

		[ContentSerializerIgnore]
		public string HitSound2 = "player_damage_2";

		[ContentSerializerIgnore]
		public string HitSound3 = "player_damage_3";

		[ContentSerializerIgnore]
		public string JetSound = "player_jet_loop";

		[ContentSerializerIgnore]
		public string JetSoundStart = "player_jet_start";

		[ContentSerializerIgnore]
		public string RocketSound = "player_bigjet_loop";

		[ContentSerializerIgnore]
		public string RocketSoundStart = "player_bigjet_start";

		[ContentSerializerIgnore]
		public PlayerProfile ProfileStats;

		public float GetHitPointsMax()
		{
			return this.HitPointsMax;
		}

		public float GetMoveForce()
		{
			return this.MoveForce;
		}

		public float GetMaxSpeed()
		{
			return this.MaxSpeed;
		}

		public float GetAimSlowdownFactor()
		{
			return this.AimSlowdownFactor;
		}

		public virtual void Read(ContentReader input)
		{
			this.HitPointsMax = input.ReadSingle();
			this.MoveForce = input.ReadSingle();
			this.MaxSpeed = input.ReadSingle();
			this.AimSlowdownFactor = input.ReadSingle();
			this.Weapons = input.ReadList<string>(ReadString);
			this.SpecialWeapons = input.ReadList<string>(ReadString);
		}

		/// <summary>
		/// Adapts ReadString to the per-element function that ReadList expects.
		/// </summary>
		private string ReadString(ContentReader input)
		{
			return input.ReadString();
		}
	}

	public class BallsPlayerSettings: PlayerSettings
	{
		public BallsPlayerSettings()
		{
		}
	}

	public class BallsPlayerSettingsReader : ContentTypeReader<BallsPlayerSettings>
	{
		protected override BallsPlayerSettings Read(ContentReader input, BallsPlayerSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new BallsPlayerSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}

	public class PlayerInstanceSettings
	{
		public string CharacterFile;

		/// <summary>
		/// Excluded from both XML serialization and content serialization, so the id is not stored
		/// in either form.
		/// </summary>
		[XmlIgnore]
		[ContentSerializerIgnore]
		public int CharacterId;
		
		public int ControllerIndex;

		[ContentSerializer(Optional=true)]
		public PlayerSettings Settings;

		[XmlIgnore]
		[ContentSerializerIgnore]
		public string PlayerName = "Anon Gamer";

		[ContentSerializerIgnore]
		[XmlIgnore]
		public bool IsPlayerLocal = true;
	}
}
