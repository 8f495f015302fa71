/*
 * Holds the settings for a crate spawner: a spawn interval, candidate positions, the crate
 * settings file to use, a crate count and a per-crate offset. Read fills the base fields and then
 * these in stream order, which differs from declaration order: the position list comes first.
 */
namespace Throng
{
	using System.Collections.Generic;
	using Arands.Core;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	public class CrateSpawnerSettings: ComponentSettings
	{
		public CrateSpawnerSettings()
		{
			this.ClassName = "Throng.CrateSpawner";
		}

		public float SpawnInterval;

		public List<Vector2> SpawnPositions = new List<Vector2>();

		public string CrateSettingsFile;

		[ContentSerializer(Optional=true)]
		public int CrateCount = 1;

		[ContentSerializer(Optional=true)]
		public float PerCrateSpawnOffset;

		public override void Read(ContentReader input)
		{
			base.Read(input);
			this.SpawnPositions = input.ReadList(ReadVector2);
			this.SpawnInterval = input.ReadSingle();
			this.CrateSettingsFile = input.ReadString();
			this.CrateCount = input.ReadInt32();
			this.PerCrateSpawnOffset = input.ReadSingle();
		}

		/// <summary>
		/// Adapts ReadVector2 to the per-element function that ReadList expects.
		/// </summary>
		private Vector2 ReadVector2(ContentReader input)
		{
			return input.ReadVector2();
		}
	}

	public class CrateSpawnerSettingsReader : ContentTypeReader<CrateSpawnerSettings>
	{
		protected override CrateSpawnerSettings Read(ContentReader input, CrateSpawnerSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new CrateSpawnerSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}
}
