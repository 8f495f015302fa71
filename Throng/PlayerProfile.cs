using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Throng
{
    /// <summary>
    /// A named player's colour, lifetime statistics and best results. Saved as part of
    /// GameStatus, in GameStatus.bin through Write/Read or as XML.
    /// </summary>
    public class PlayerProfile
    {
        /// <summary>
        /// Slots for the campaign levels MainMenuScreen.CreateDefaultGameStatus lists.
        /// </summary>
        const int LevelCount = 8;

        /// <summary>
        /// Slots for the challenges ChallengeManager gives checks to.
        /// </summary>
        const int ChallengeCount = 8;

        public string Name;

        public Color Colour = Color.Lime;

        public PlayerLevelStatistics CoopStats = new PlayerLevelStatistics();

        public PlayerLevelStatistics DMStats = new PlayerLevelStatistics();

        /// <summary>
        /// Best co-op round reached, per level index.
        /// </summary>
        public int[] LevelMaxRounds = new int[LevelCount];

        /// <summary>
        /// Medal per challenge: 0 none, 1 bronze, 2 silver, 3 gold.
        /// </summary>
        public int[] ChallengeLevels = new int[ChallengeCount];

        [XmlIgnore]
        public List<ChallengeInstance> ActiveChallenges = new List<ChallengeInstance>();

        /// <summary>
        /// Trophy for a level from its best round, with the thresholds level select uses:
        /// 0 none, 1 gold (over 15 rounds, over 3 on the last level), 2 silver (over 10, over 2),
        /// 3 bronze (over 5, over 1).
        /// </summary>
        public int GetTrophyStats(int levelId)
        {
            int rounds = LevelMaxRounds[levelId];
            int step = levelId == LevelMaxRounds.Length - 1 ? 1 : 5;
            return rounds > 3 * step ? 1 : rounds > 2 * step ? 2 : rounds > step ? 3 : 0;
        }

        public int GetMaxCoopRound()
        {
            return LevelMaxRounds.Max();
        }

        /// <summary>
        /// Keeps the best round reached on the level the statistics were taken on.
        /// </summary>
        public void ApplyLevelProgress(PlayerLevelStatistics stats)
        {
            if (stats.MaxCoopRound > LevelMaxRounds[stats.LevelId])
                LevelMaxRounds[stats.LevelId] = stats.MaxCoopRound;
        }

        /// <summary>
        /// Adds a finished game to the death-match or the co-op totals; a co-op game also counts
        /// for the level's best round.
        /// </summary>
        public void AddLevelStats(PlayerLevelStatistics stats, bool isDeathMatch)
        {
            if (isDeathMatch)
            {
                DMStats.Add(stats);
                return;
            }
            CoopStats.Add(stats);
            ApplyLevelProgress(stats);
        }

        /// <summary>
        /// Field order must match Read; each array is a count followed by its values.
        /// </summary>
        public void Write(BinaryWriter w)
        {
            w.Write(Name);
            w.Write(Colour.PackedValue);
            CoopStats.Write(w);
            DMStats.Write(w);
            w.Write(LevelMaxRounds.Length);
            foreach (int rounds in LevelMaxRounds)
                w.Write(rounds);
            w.Write(ChallengeLevels.Length);
            foreach (int level in ChallengeLevels)
                w.Write(level);
        }

        public void Read(BinaryReader r)
        {
            Name = r.ReadString();
            Colour = new Color(r.ReadUInt32());
            CoopStats.Read(r);
            DMStats.Read(r);
            LevelMaxRounds = new int[r.ReadInt32()];
            for (int i = 0; i < LevelMaxRounds.Length; i++)
                LevelMaxRounds[i] = r.ReadInt32();
            ChallengeLevels = new int[r.ReadInt32()];
            for (int i = 0; i < ChallengeLevels.Length; i++)
                ChallengeLevels[i] = r.ReadInt32();
        }
    }
}
