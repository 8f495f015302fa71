/*
 * Holds the settings for a projectile manager: a total active count, firing interval, shots per
 * fire, firing impulse and the projectile settings. Read fills the base fields, then the four
 * numbers, and reads the projectile settings last through ReadObject, although that field is
 * declared second.
 */
namespace Throng
{
	using Arands.Core;
	using Microsoft.Xna.Framework.Content;

	public class ProjectileManagerSettings: ComponentSettings
	{
		public ProjectileManagerSettings()
		{
			this.ClassName = "Throng.ProjectileManager";
		}

		public int TotalActiveCount;

		public ProjectileSettings ProjectileSettings;

		public float FireInterval = 0.2f;

		public int FireCount = 1;

		public float FireImpulse = 1.6f;

		public override void Read(ContentReader input)
		{
			base.Read(input);
			// The counts are 32-bit integers, while the interval and impulse are singles.
			this.TotalActiveCount = input.ReadInt32();
			this.FireInterval = input.ReadSingle();
			this.FireCount = input.ReadInt32();
			this.FireImpulse = input.ReadSingle();
			this.ProjectileSettings = input.ReadObject<ProjectileSettings>();
		}
	}

	public class ProjectileManagerSettingsReader : ContentTypeReader<ProjectileManagerSettings>
	{
		protected override ProjectileManagerSettings Read(ContentReader input, ProjectileManagerSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new ProjectileManagerSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}
}
