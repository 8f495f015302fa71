namespace Throng
{
	using Arands.Core;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	/// <summary>
	/// A sensor that acts when a player inside it presses the info button, with an optional image
	/// flashing while a player is inside.
	/// </summary>
	public class TriggerSettings : SensorSettings
	{
		[ContentSerializer(Optional = true)]
		public OverlayImageSettings FlashImage;

		/// <summary>
		/// Where the flash image sits, from the trigger's position in world units.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public Vector2 FlashOffset;

		public TriggerType TriggerType;

		/// <summary>
		/// For MessageBox, the name of the message screen to show.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public string TriggerArg;

		public TriggerSettings()
		{
			this.ClassName = "Throng.Trigger";
		}

		/// <summary>
		/// After the sensor fields: the flash image (may be null), its offset, the type as an
		/// unsigned 32 bit value, then the argument (may be null).
		/// </summary>
		public override void Read(ContentReader input)
		{
			base.Read(input);
			this.FlashImage = input.ReadObject<OverlayImageSettings>();
			this.FlashOffset = input.ReadVector2();
			this.TriggerType = (TriggerType)input.ReadUInt32();
			this.TriggerArg = input.ReadStringNullable();
		}
	}

	public class TriggerSettingsReader : ContentTypeReader<TriggerSettings>
	{
		protected override TriggerSettings Read(ContentReader input, TriggerSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new TriggerSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}
}
