/*
 * Holds the settings for a crate: a list of possible pickup types and a list of debris settings.
 * The reader reuses or creates an instance and delegates to Read, which reads the base fields,
 * then the pickup list, then the debris list.
 */
namespace Throng
{
	using System.Collections.Generic;
	using Arands.Core;
	using Microsoft.Xna.Framework.Content;

	public class CrateSettings: ComponentSettings
	{
		public CrateSettings()
		{
			this.ClassName = "Throng.Crate";
		}

		public List<PickupType> PossiblePickups = new List<PickupType>();

		public List<DebrisSettings> CrateDebris = new List<DebrisSettings>();

		public override void Read(ContentReader input)
		{
			base.Read(input);
			this.PossiblePickups = input.ReadList(ReadPickupType);
			this.CrateDebris = input.ReadList(ReadDebrisSettings);
		}

		private PickupType ReadPickupType(ContentReader input)
		{
			// Pickup types are stored as unsigned 32-bit values and cast back to the enum.
			return (PickupType)input.ReadUInt32();
		}

		private DebrisSettings ReadDebrisSettings(ContentReader input)
		{
			return input.ReadObject<DebrisSettings>();
		}
	}

	public class CrateSettingsReader: ContentTypeReader<CrateSettings>
	{
		protected override CrateSettings Read(ContentReader input, CrateSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new CrateSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}
}
