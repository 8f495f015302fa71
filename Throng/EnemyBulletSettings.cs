/*
 * Holds the settings for an enemy bullet and reads them after the base fields: bullet type,
 * character name, damage, active limit, life, bounce flag and trail particles, in that order.
 */
namespace Throng
{
	using Arands.Core;
	using Microsoft.Xna.Framework.Content;

	public class EnemyBulletSettings: ComponentSettings
	{
		public EnemyBulletSettings()
		{
			this.ClassName = "Throng.EnemyBullet";
		}

		public EnemyBulletType BulletType;

		public string CharName;

		public float Damage;

		public int MaxActive;

		[ContentSerializer(Optional=true)]
		public float MaxLife = 4f;

		[ContentSerializer(Optional=true)]
		public bool CanBounce;

		[ContentSerializer(Optional=true)]
		public string TrailParticles;

		public override void Read(ContentReader input)
		{
			base.Read(input);
			// The enum is stored as an unsigned 32-bit value; casting a value with no named member
			// still succeeds without an error.
			this.BulletType = (EnemyBulletType)input.ReadUInt32();
			this.CharName = input.ReadString();
			this.Damage = input.ReadSingle();
			this.MaxActive = input.ReadInt32();
			this.MaxLife = input.ReadSingle();
			this.CanBounce = input.ReadBoolean();
			this.TrailParticles = input.ReadStringNullable();
		}
	}

	public class EnemyBulletSettingsReader : ContentTypeReader<EnemyBulletSettings>
	{
		protected override EnemyBulletSettings Read(ContentReader input, EnemyBulletSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new EnemyBulletSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}
}
