using System;
using System.Collections.Generic;
using System.IO;

namespace Throng
{
    /// <summary>
    /// A player's results: for one level while it is played, or summed over many games in a
    /// profile. Weapons is indexed by weapon id, AllWeapons holds the totals of every weapon.
    /// </summary>
    public class PlayerLevelStatistics
    {
        public int LevelId;
        public int GamesPlayed;
        public int KillScore;
        public int RoundWins;
        public int Deaths;
        public int Pickups;
        public int MaxCombo;
        public int MaxCoopRound;
        public int Devastations;
        public int ComboBonus;
        public float DamageTaken;
        public float SelfDamage;

        public WeaponStats AllWeapons = new WeaponStats();
        public List<WeaponStats> Weapons = new List<WeaponStats>();

        public PlayerLevelStatistics()
        {
        }

        public PlayerLevelStatistics(int weaponCount, int levelId)
        {
            LevelId = levelId;
            for (int i = 0; i < weaponCount; i++)
                Weapons.Add(new WeaponStats());
        }

        /// <summary>
        /// One point per kill plus the combo bonus.
        /// </summary>
        public long GetTotalScore()
        {
            return (long)AllWeapons.KillsMinor + AllWeapons.KillsMajor + ComboBonus;
        }

        /// <summary>
        /// Hits per shot fired as a whole percentage; 0 when nothing was fired.
        /// </summary>
        public int GetAccuracy()
        {
            return AllWeapons.BulletsFired == 0 ? 0 : 100 * AllWeapons.Hits / AllWeapons.BulletsFired;
        }

        /// <summary>
        /// Clears every count for a new match. The level and the number of weapons stay.
        /// </summary>
        public void Reset()
        {
            GamesPlayed = KillScore = RoundWins = Deaths = Pickups = 0;
            MaxCombo = MaxCoopRound = Devastations = ComboBonus = 0;
            DamageTaken = SelfDamage = 0;
            AllWeapons = new WeaponStats();
            for (int i = 0; i < Weapons.Count; i++)
                Weapons[i] = new WeaponStats();
        }

        /// <summary>
        /// Adds one played game to these totals: counts are summed, bests are kept, and the
        /// weapon list grows to the game's weapon count.
        /// </summary>
        internal void Add(PlayerLevelStatistics s)
        {
            GamesPlayed++;
            KillScore += s.KillScore;
            RoundWins += s.RoundWins;
            Deaths += s.Deaths;
            Pickups += s.Pickups;
            MaxCombo = Math.Max(MaxCombo, s.MaxCombo);
            MaxCoopRound = Math.Max(MaxCoopRound, s.MaxCoopRound);
            Devastations += s.Devastations;
            ComboBonus += s.ComboBonus;
            DamageTaken += s.DamageTaken;
            SelfDamage += s.SelfDamage;
            AllWeapons.Add(s.AllWeapons);
            for (int i = 0; i < s.Weapons.Count; i++)
            {
                if (i == Weapons.Count)
                    Weapons.Add(new WeaponStats());
                Weapons[i].Add(s.Weapons[i]);
            }
        }

        /// <summary>
        /// Field order must match Read; the weapon list is a count followed by each entry.
        /// </summary>
        public void Write(BinaryWriter w)
        {
            w.Write(LevelId);
            w.Write(GamesPlayed);
            w.Write(KillScore);
            w.Write(RoundWins);
            w.Write(Deaths);
            w.Write(Pickups);
            w.Write(MaxCombo);
            w.Write(MaxCoopRound);
            w.Write(Devastations);
            w.Write(ComboBonus);
            w.Write(DamageTaken);
            w.Write(SelfDamage);
            AllWeapons.Write(w);
            w.Write(Weapons.Count);
            foreach (WeaponStats ws in Weapons)
                ws.Write(w);
        }

        public void Read(BinaryReader r)
        {
            LevelId = r.ReadInt32();
            GamesPlayed = r.ReadInt32();
            KillScore = r.ReadInt32();
            RoundWins = r.ReadInt32();
            Deaths = r.ReadInt32();
            Pickups = r.ReadInt32();
            MaxCombo = r.ReadInt32();
            MaxCoopRound = r.ReadInt32();
            Devastations = r.ReadInt32();
            ComboBonus = r.ReadInt32();
            DamageTaken = r.ReadSingle();
            SelfDamage = r.ReadSingle();
            AllWeapons.Read(r);
            int count = r.ReadInt32();
            Weapons = new List<WeaponStats>(count);
            for (int i = 0; i < count; i++)
            {
                WeaponStats ws = new WeaponStats();
                ws.Read(r);
                Weapons.Add(ws);
            }
        }
    }
}
