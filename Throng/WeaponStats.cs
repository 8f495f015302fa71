/*
 * Holds counters for one weapon or for a combined total, and saves them in a fixed binary layout.
 * Add sums another record into this one field by field, so a total can be built from per-weapon
 * records. Write and Read use the same order and the same types, which gives 36 bytes per record:
 * 8 for the double, 4 for the float and 4 for each of the six ints.
 */
using System.IO;

namespace Throng
{
    /// <summary>
    /// Use and results of one weapon, or of all weapons together.
    /// </summary>
    public class WeaponStats
    {
        /// <summary>
        /// Seconds the weapon was held.
        /// </summary>
        public double TotalTime;
        public int BulletsFired;
        public int Hits;
        public float DamageDone;
        public int KillsMajor;
        public int KillsMinor;
        public int SelfKills;
        public int SelfHits;

        /// <summary>
        /// Adds the given record's values into this instance; the record s is not changed.
        /// </summary>
        internal void Add(WeaponStats s)
        {
            TotalTime += s.TotalTime;
            BulletsFired += s.BulletsFired;
            Hits += s.Hits;
            DamageDone += s.DamageDone;
            KillsMajor += s.KillsMajor;
            KillsMinor += s.KillsMinor;
            SelfKills += s.SelfKills;
            SelfHits += s.SelfHits;
        }

        /// <summary>
        /// Field order must match Read.
        /// </summary>
        internal void Write(BinaryWriter w)
        {
            w.Write(TotalTime);
            w.Write(BulletsFired);
            w.Write(Hits);
            w.Write(DamageDone);
            w.Write(KillsMajor);
            w.Write(KillsMinor);
            w.Write(SelfKills);
            w.Write(SelfHits);
        }

        internal void Read(BinaryReader r)
        {
            // Every field is overwritten. If the stream ends early, BinaryReader throws
            // EndOfStreamException, and the fields read before that point keep their new values.
            TotalTime = r.ReadDouble();
            BulletsFired = r.ReadInt32();
            Hits = r.ReadInt32();
            DamageDone = r.ReadSingle();
            KillsMajor = r.ReadInt32();
            KillsMinor = r.ReadInt32();
            SelfKills = r.ReadInt32();
            SelfHits = r.ReadInt32();
        }
    }
}
