/*
 * Describes an enemy path as waypoints with positions and radii plus a maximum connection length.
 * Only each waypoint's position and radius come from content; its connections and zone are
 * excluded from serialization, and EnemyPathSegment pairs two waypoints as the endpoints A and B.
 */
namespace Throng
{
	using System.Collections.Generic;
	using Arands.Core;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	public class EnemyWaypoint
	{
		public Vector2 Pos;

		public float Radius = 2f;

		[ContentSerializerIgnore]
		public float RadiusSquared
		{
			// Recomputed from Radius on every get, so it follows any change to Radius; the default
			// radius of 2 gives 4.
			get
			{
				return this.Radius * this.Radius;
			}
		}

		[ContentSerializerIgnore]
		public List<EnemyPathSegment> Connections = new List<EnemyPathSegment>();

		[ContentSerializerIgnore]
		public VisibilityZone Zone;

		public void Read(ContentReader input)
		{
			this.Pos = input.ReadVector2();
			this.Radius = input.ReadSingle();
		}
	}

	public class EnemyWaypointReader : ContentTypeReader<EnemyWaypoint>
	{
		protected override EnemyWaypoint Read(ContentReader input, EnemyWaypoint existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new EnemyWaypoint();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}

	public class EnemyPathSegment
	{
		public EnemyPathSegment(EnemyWaypoint a, EnemyWaypoint b)
		{
			this.A = a;
			this.B = b;
		}

		public EnemyWaypoint A;

		public EnemyWaypoint B;
	}

	public class EnemyPathSettings : ComponentSettings
	{
		public EnemyPathSettings()
		{
			this.ClassName = "Throng.EnemyPath";
		}

		public List<EnemyWaypoint> Waypoints;

		public float MaxConnectionLength = 40f;

		public override void Read(ContentReader input)
		{
			base.Read(input);
			// The connection length is read before the waypoints, unlike the declaration order;
			// each waypoint then comes through ReadObject and so through the content reader
			// registered for it.
			this.MaxConnectionLength = input.ReadSingle();
			this.Waypoints = input.ReadList<EnemyWaypoint>(ReadWaypoint);
		}

		private EnemyWaypoint ReadWaypoint(ContentReader input)
		{
			return input.ReadObject<EnemyWaypoint>();
		}
	}

	public class EnemyPathSettingsReader : ContentTypeReader<EnemyPathSettings>
	{
		protected override EnemyPathSettings Read(ContentReader input, EnemyPathSettings existingInstance)
		{
			if (existingInstance == null)
			{
				existingInstance = new EnemyPathSettings();
			}
			existingInstance.Read(input);
			return existingInstance;
		}
	}
}
