/*
 * Holds the settings for an animated entity and reads them from compiled content: the reader
 * reuses a supplied instance or creates one whose ClassName is Throng.AnimEntity, then fills
 * CharacterFile, Position and DrawCullingEnabled in that fixed stream order.
 */
namespace Throng
{
	using Arands.Core;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	public class AnimEntitySettings : ComponentSettings
	{
		public AnimEntitySettings()
		{
			this.ClassName = "Throng.AnimEntity";
		}

		public string CharacterFile;

		public Vector3 Position;

		public bool DrawCullingEnabled = true;
	}

	public class AnimEntitySettingsReader : ContentTypeReader<AnimEntitySettings>
	{
		protected override AnimEntitySettings Read(ContentReader input, AnimEntitySettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new AnimEntitySettings();
			}

			existingInstance.CharacterFile = input.ReadString();
			existingInstance.Position = input.ReadVector3();
			existingInstance.DrawCullingEnabled = input.ReadBoolean();

			return existingInstance;
		}
	}
}
