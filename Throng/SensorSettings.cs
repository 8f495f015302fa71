namespace Throng
{
	using System.Collections.Generic;
	using Arands.Core;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	/// <summary>
	/// A polygon zone that notices players entering and leaving it.
	/// </summary>
	public class SensorSettings : ComponentSettings
	{
		/// <summary>
		/// The zone's outline in world units.
		/// </summary>
		public Vector2[] Vertices;

		/// <summary>
		/// Queued each time the first player enters.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public List<ComponentCommand> EnterCommands = new List<ComponentCommand>();

		/// <summary>
		/// Turns the sensor off after the first exit.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public bool ActivateOnceOnly;

		public SensorSettings()
		{
			this.ClassName = "Throng.Sensor";
		}

		/// <summary>
		/// After the base fields: the vertices, the enter commands, then ActivateOnceOnly.
		/// </summary>
		public override void Read(ContentReader input)
		{
			base.Read(input);
			this.Vertices = input.ReadArray<Vector2>(ReadVertex);
			this.EnterCommands = input.ReadList<ComponentCommand>(ReadComponentCommand);
			this.ActivateOnceOnly = input.ReadBoolean();
		}

		private Vector2 ReadVertex(ContentReader input)
		{
			return input.ReadVector2();
		}

		private ComponentCommand ReadComponentCommand(ContentReader input)
		{
			return input.ReadObject<ComponentCommand>();
		}
	}

	public class SensorSettingsReader : ContentTypeReader<SensorSettings>
	{
		protected override SensorSettings Read(ContentReader input, SensorSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new SensorSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}
}
