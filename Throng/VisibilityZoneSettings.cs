namespace Throng
{
	using System.Collections.Generic;
	using Arands.Core;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	/// <summary>
	/// An axis-aligned box of the level. Entities and waypoints in the same zone can see each
	/// other. A class, so that editing Min and Max through a reference changes the zone itself.
	/// </summary>
	public class VisibilityZone
	{
		public Vector2 Min;

		public Vector2 Max;
	}

	/// <summary>
	/// The level's visibility zones; creates the VisibilityComponent that shows and edits them.
	/// </summary>
	public class VisibilityZoneSettings : ComponentSettings
	{
		[ContentSerializer(Optional = true)]
		public List<VisibilityZone> Zones = new List<VisibilityZone>();

		public VisibilityZoneSettings()
		{
			this.ClassName = "Throng.VisibilityComponent";
		}

		/// <summary>
		/// The zone holding pos: the previous zone while pos is still in it, so overlapping zones
		/// do not switch back and forth, otherwise the first zone in the list that holds it, or
		/// null when none does.
		/// </summary>
		public VisibilityZone FindZone(VisibilityZone previous, Vector2 pos)
		{
			if (previous != null && IsInside(previous, pos))
				return previous;
			foreach (VisibilityZone zone in this.Zones)
			{
				if (IsInside(zone, pos))
					return zone;
			}
			return null;
		}

		private static bool IsInside(VisibilityZone zone, Vector2 pos)
		{
			return pos.X >= zone.Min.X && pos.X <= zone.Max.X && pos.Y >= zone.Min.Y && pos.Y <= zone.Max.Y;
		}

		/// <summary>
		/// After the base fields comes the zone list; each zone is its Min then its Max.
		/// </summary>
		public override void Read(ContentReader input)
		{
			base.Read(input);
			this.Zones = input.ReadList<VisibilityZone>(ReadZone);
		}

		private VisibilityZone ReadZone(ContentReader input)
		{
			VisibilityZone zone = new VisibilityZone();
			zone.Min = input.ReadVector2();
			zone.Max = input.ReadVector2();
			return zone;
		}
	}

	public class VisibilityZoneSettingsReader : ContentTypeReader<VisibilityZoneSettings>
	{
		protected override VisibilityZoneSettings Read(ContentReader input, VisibilityZoneSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new VisibilityZoneSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}
}
