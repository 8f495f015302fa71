/*
 * Holds the settings of an enemy spawn zone: spawn period values, a spawn chance, a recycle flag,
 * a spawn type, an enemy limit, enable flags and Min and Max vectors. Read fills the base fields
 * and then every zone field in declaration order, so the initializers here only matter for XML
 * content that omits an optional field or for instances built in code.
 */
namespace Throng
{
	using Arands.Core;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	public class EnemySpawnZoneSettings : ComponentSettings
	{
		public float SpawnPeriod = 2f;

		[ContentSerializer(Optional = true)]
		public float SpawnPeriodRoundReduction;

		[ContentSerializer(Optional = true)]
		public float SpawnPeriodMinimum = 0.1f;

		[ContentSerializer(Optional = true)]
		public float SpawnChance = 0.2f;

		[ContentSerializer(Optional = true)]
		public bool RecycleAliveEnemies;

		[ContentSerializer(Optional = true)]
		public string EntitySpawnType;

		[ContentSerializer(Optional = true)]
		public int EnemyLimit = -1;

		[ContentSerializer(Optional = true)]
		public bool EnabledByDefault;

		[ContentSerializer(Optional = true)]
		public bool DisableWithPlayer = true;

		public Vector2 Min;

		public Vector2 Max;

		public EnemySpawnZoneSettings()
		{
			this.ClassName = "Throng.EnemySpawnZone";
		}

		public override void Read(ContentReader input)
		{
			base.Read(input);
			this.SpawnPeriod = input.ReadSingle();
			this.SpawnPeriodRoundReduction = input.ReadSingle();
			this.SpawnPeriodMinimum = input.ReadSingle();
			this.SpawnChance = input.ReadSingle();
			this.RecycleAliveEnemies = input.ReadBoolean();
			// The spawn type alone is read with ReadStringNullable; every other zone field is
			// numeric, boolean or a vector.
			this.EntitySpawnType = input.ReadStringNullable();
			this.EnemyLimit = input.ReadInt32();
			this.EnabledByDefault = input.ReadBoolean();
			this.DisableWithPlayer = input.ReadBoolean();
			this.Min = input.ReadVector2();
			this.Max = input.ReadVector2();
		}
	}

	public class EnemySpawnZoneSettingsReader : ContentTypeReader<EnemySpawnZoneSettings>
	{
		protected override EnemySpawnZoneSettings Read(ContentReader input, EnemySpawnZoneSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new EnemySpawnZoneSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}
}
