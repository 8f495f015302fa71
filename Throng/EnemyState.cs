/*
 * A snapshot of one enemy: component id, position, velocity, rotation and health. Write stores it
 * as one Int32 followed by seven singles, 32 bytes in all, and Read consumes exactly that order.
 */
namespace Throng
{
	public struct EnemyState
    {
        public int ComponentId;
        public Microsoft.Xna.Framework.Vector3 Position;
        public Microsoft.Xna.Framework.Vector2 Velocity;
        public float Rotation;
        public float Health;

        internal static void Write(System.IO.BinaryWriter w, EnemyState es)
        {
            w.Write(es.ComponentId);
            w.Write(es.Position.X);
            w.Write(es.Position.Y);
            w.Write(es.Position.Z);
            w.Write(es.Velocity.X);
            w.Write(es.Velocity.Y);
            w.Write(es.Rotation);
            w.Write(es.Health);
        }

        /// <summary>
        /// The fields must be read in the same order Write stores them, or every later value
        /// shifts.
        /// </summary>
        internal static EnemyState Read(System.IO.BinaryReader r)
        {
            EnemyState es = new EnemyState();
            es.ComponentId = r.ReadInt32();
            es.Position.X = r.ReadSingle();
            es.Position.Y = r.ReadSingle();
            es.Position.Z = r.ReadSingle();
            es.Velocity.X = r.ReadSingle();
            es.Velocity.Y = r.ReadSingle();

            es.Rotation = r.ReadSingle();
            es.Health = r.ReadSingle();
            return es;
        }
	}
}
