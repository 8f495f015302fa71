// Stand-in for the Mogade client library's data types (Mogade online scores, stats and assets service).
using System;
using System.Collections.Generic;

namespace Mogade
{
    public enum LeaderboardScope
    {
        Local = 0,
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public class Response<T>
    {
        public bool Success;
        public T Data;
    }

    public class Score
    {
        public string UserName;
        public int Points;
        public string Data;
        public DateTime Dated;
    }

    public class Ranks
    {
        public int Daily;
        public int Weekly;
        public int Overall;
    }

    public class Highs
    {
        public bool Weekly;
        public bool Overall;
    }

    public class SavedScore
    {
        public Ranks Ranks;
        public Highs Highs;
    }

    public class LeaderboardScores
    {
        public IList<Score> Scores;
    }

    public class IntClass
    {
        public int Value;
    }

    public class Asset
    {
        public int Type;
        public string Name;
        public string Meta;
    }

    public class BoolClass
    {
    }

    public class Achievement
    {
    }

    public class LeaderboardScoresWithPlayerStats
    {
    }

    /// <summary>
    /// Declares no members in this stub, unlike the Mogade client's driver interface, which
    /// declares the calls to the service.
    /// </summary>
    public interface IDriver
    {
    }
}
