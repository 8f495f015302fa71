// Stand-in for the Mogade online service and its client: an in-process server that keeps the scores, stats and errors sent to it and serves assets from MogadeAssets.xml beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Throng;

namespace Mogade
{
    /// <summary>
    /// One server per process: Initialize always returns the same client. Every call answers
    /// through its callback before returning. Tests read what was logged through ApplicationStarts,
    /// StatCounts and Errors (e.g. via (MogadeClient)OnlineScores.Mogade).
    /// </summary>
    public class MogadeClient : IMogadeClient
    {
        const int DefaultRecords = 10;
        static readonly LeaderboardScope[] AllScopes = { LeaderboardScope.Daily, LeaderboardScope.Weekly, LeaderboardScope.AllTime };
        static MogadeClient server;

        readonly object sync = new object();
        readonly Dictionary<string, List<Score>> leaderboards = new Dictionary<string, List<Score>>();
        readonly Dictionary<int, int> statCounts = new Dictionary<int, int>();
        readonly List<KeyValuePair<string, string>> errors = new List<KeyValuePair<string, string>>();
        int applicationStarts;

        /// <summary>
        /// gameKey and secret are ignored here; the Mogade client uses them to identify the game
        /// and to sign each request it sends to the service.
        /// </summary>
        public static IMogadeClient Initialize(string gameKey, string secret)
        {
            if (server == null)
            {
                server = new MogadeClient();
            }
            return server;
        }

        /// <summary>Number of LogApplicationStart calls.</summary>
        public int ApplicationStarts
        {
            get { lock (sync) { return applicationStarts; } }
        }

        /// <summary>A copy of the LogCustomStat counts, by stat index.</summary>
        public Dictionary<int, int> StatCounts
        {
            get { lock (sync) { return new Dictionary<int, int>(statCounts); } }
        }

        /// <summary>A copy of the logged errors as (subject, details).</summary>
        public List<KeyValuePair<string, string>> Errors
        {
            get { lock (sync) { return new List<KeyValuePair<string, string>>(errors); } }
        }

        public IDriver Driver
        {
            // Always null in this stub, while the Mogade client exposes the driver that carries
            // its requests.
            get { return null; }
        }

        public string ApiVersion
        {
            get { return "1"; }
        }

        #region leaderboards
        /// <summary>
        /// Daily holds today's scores, weekly those of the last seven days, by the score's date.
        /// </summary>
        static bool InScope(Score score, LeaderboardScope scope)
        {
            DateTime today = DateTime.Now.Date;
            switch (scope)
            {
                case LeaderboardScope.Daily:
                    return score.Dated.Date == today;
                case LeaderboardScope.Weekly:
                    return score.Dated.Date > today.AddDays(-7);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Each user's best score in the scope, best first; of equal points the earlier comes first.
        /// </summary>
        List<Score> GetBoard(string leaderboardId, LeaderboardScope scope)
        {
            List<Score> sent;
            if (!leaderboards.TryGetValue(leaderboardId, out sent))
            {
                return new List<Score>();
            }
            return sent.Where(s => InScope(s, scope))
                .GroupBy(s => s.UserName)
                .Select(g => g.OrderByDescending(s => s.Points).ThenBy(s => s.Dated).First())
                .OrderByDescending(s => s.Points).ThenBy(s => s.Dated)
                .ToList();
        }

        /// <summary>
        /// 1-based rank of the user's best score, 0 when the user has none in the scope.
        /// </summary>
        static int UserRank(List<Score> board, string userName)
        {
            return board.FindIndex(s => s.UserName == userName) + 1;
        }

        static int PointsRank(List<Score> board, int points)
        {
            return board.Count(s => s.Points > points) + 1;
        }

        Ranks GetRanks(string leaderboardId, LeaderboardScope[] scopes, Func<List<Score>, int> rankIn)
        {
            var ranks = new Ranks();
            foreach (LeaderboardScope scope in scopes)
            {
                int rank = rankIn(GetBoard(leaderboardId, scope));
                switch (scope)
                {
                    case LeaderboardScope.Daily:
                        ranks.Daily = rank;
                        break;
                    case LeaderboardScope.Weekly:
                        ranks.Weekly = rank;
                        break;
                    case LeaderboardScope.AllTime:
                        ranks.Overall = rank;
                        break;
                }
            }
            return ranks;
        }

        bool IsNewHigh(string leaderboardId, LeaderboardScope scope, Score score)
        {
            if (!InScope(score, scope))
            {
                return false;
            }
            Score best = GetBoard(leaderboardId, scope).Find(s => s.UserName == score.UserName);
            return best == null || score.Points > best.Points;
        }

        /// <summary>
        /// The query runs under the lock, but the callback runs outside it on the caller's thread
        /// before the method returns; the Mogade client calls back later, once the service replies.
        /// </summary>
        void Answer<T>(Action<Response<T>> callback, Func<T> query)
        {
            T data;
            lock (sync)
            {
                data = query();
            }
            callback(new Response<T> { Success = true, Data = data });
        }

        /// <summary>
        /// A failed response, with Success false and Data left at its default. The calls that use
        /// it (rivals, rename, earned achievement, player stats) are carried out by the service but
        /// do nothing in this stub.
        /// </summary>
        static void Fail<T>(Action<Response<T>> callback)
        {
            callback(new Response<T>());
        }

        public void SaveScore(string leaderboardId, Score score, Action<Response<SavedScore>> callback)
        {
            Answer(callback, () =>
            {
                var highs = new Highs
                {
                    Weekly = IsNewHigh(leaderboardId, LeaderboardScope.Weekly, score),
                    Overall = IsNewHigh(leaderboardId, LeaderboardScope.AllTime, score)
                };
                List<Score> sent;
                if (!leaderboards.TryGetValue(leaderboardId, out sent))
                {
                    sent = new List<Score>();
                    leaderboards.Add(leaderboardId, sent);
                }
                sent.Add(score);
                return new SavedScore { Ranks = GetRanks(leaderboardId, AllScopes, b => UserRank(b, score.UserName)), Highs = highs };
            });
        }

        public void GetLeaderboard(string leaderboardId, LeaderboardScope scope, int page, Action<Response<LeaderboardScores>> callback)
        {
            GetLeaderboard(leaderboardId, scope, page, DefaultRecords, callback);
        }

        /// <summary>
        /// Pages start at 1.
        /// </summary>
        public void GetLeaderboard(string leaderboardId, LeaderboardScope scope, int page, int records, Action<Response<LeaderboardScores>> callback)
        {
            Answer(callback, () => new LeaderboardScores
            {
                Scores = GetBoard(leaderboardId, scope).Skip((page - 1) * records).Take(records).ToList()
            });
        }

        /// <summary>
        /// The page of the given size that holds the user's score; no scores when the user has none.
        /// </summary>
        public void GetLeaderboard(string leaderboardId, LeaderboardScope scope, string userName, int records, Action<Response<LeaderboardScores>> callback)
        {
            Answer(callback, () =>
            {
                List<Score> board = GetBoard(leaderboardId, scope);
                int index = board.FindIndex(s => s.UserName == userName);
                var scores = index < 0 ? new List<Score>() : board.Skip(index / records * records).Take(records).ToList();
                return new LeaderboardScores { Scores = scores };
            });
        }

        public void GetLeaderboardWithPlayerStats(string leaderboardId, LeaderboardScope scope, string userName, int page, int records, Action<Response<LeaderboardScoresWithPlayerStats>> callback)
        {
            Fail(callback);
        }

        public void GetPlayerScore(string leaderboardId, LeaderboardScope scope, string userName, Action<Response<Score>> callback)
        {
            Answer(callback, () => GetBoard(leaderboardId, scope).Find(s => s.UserName == userName));
        }

        /// <summary>
        /// Number of users with a score in the scope.
        /// </summary>
        public void GetLeaderboardCount(string leaderboardId, LeaderboardScope scope, Action<Response<IntClass>> callback)
        {
            Answer(callback, () => new IntClass { Value = GetBoard(leaderboardId, scope).Count });
        }

        public void GetRivals(string leaderboardId, LeaderboardScope scope, string userName, Action<Response<IList<Score>>> callback)
        {
            Fail(callback);
        }

        public void GetRanks(string leaderboardId, string userName, Action<Response<Ranks>> callback)
        {
            GetRanks(leaderboardId, userName, AllScopes, callback);
        }

        public void GetRank(string leaderboardId, string userName, LeaderboardScope scope, Action<Response<IntClass>> callback)
        {
            Answer(callback, () => new IntClass { Value = UserRank(GetBoard(leaderboardId, scope), userName) });
        }

        public void GetRanks(string leaderboardId, string userName, LeaderboardScope[] scopes, Action<Response<Ranks>> callback)
        {
            Answer(callback, () => GetRanks(leaderboardId, scopes, b => UserRank(b, userName)));
        }

        public void GetRanks(string leaderboardId, int score, Action<Response<Ranks>> callback)
        {
            GetRanks(leaderboardId, score, AllScopes, callback);
        }

        public void GetRank(string leaderboardId, int score, LeaderboardScope scope, Action<Response<IntClass>> callback)
        {
            Answer(callback, () => new IntClass { Value = PointsRank(GetBoard(leaderboardId, scope), score) });
        }

        public void GetRanks(string leaderboardId, int score, LeaderboardScope[] scopes, Action<Response<Ranks>> callback)
        {
            Answer(callback, () => GetRanks(leaderboardId, scopes, b => PointsRank(b, score)));
        }

        public void Rename(string currentUserName, string newUserName, Action<Response<BoolClass>> callback)
        {
            Fail(callback);
        }
        #endregion

        #region achievements (the game defines none)
        public void GetAchievements(Action<Response<ICollection<Achievement>>> callback)
        {
            Answer<ICollection<Achievement>>(callback, () => new List<Achievement>());
        }

        public void GetEarnedAchievements(string userName, Action<Response<ICollection<string>>> callback)
        {
            Answer<ICollection<string>>(callback, () => new List<string>());
        }

        public void AchievementEarned(string achievementId, string userName, Action<Response<Achievement>> callback)
        {
            Fail(callback);
        }
        #endregion

        #region stats and assets
        public void LogApplicationStart()
        {
            lock (sync)
            {
                applicationStarts++;
            }
        }

        public void LogCustomStat(int index)
        {
            lock (sync)
            {
                int count;
                statCounts.TryGetValue(index, out count);
                statCounts[index] = count + 1;
            }
        }

        public void LogError(string subject, string details)
        {
            lock (sync)
            {
                errors.Add(new KeyValuePair<string, string>(subject, details));
            }
        }

        /// <summary>
        /// Serves the assets listed in MogadeAssets.xml beside the program; fails when it is missing.
        /// </summary>
        public void GetAssets(Action<Response<IList<Asset>>> callback)
        {
            // Reads a local file, where the Mogade client downloads the game's assets from the
            // service; this path also skips the lock and Answer.
            string path = Path.Combine(AppContext.BaseDirectory, "MogadeAssets.xml");
            if (!File.Exists(path))
            {
                Fail(callback);
                return;
            }
            IList<Asset> assets = XDocument.Load(path).Root.Elements("Asset").Select(e => new Asset
            {
                Type = (int)e.Attribute("Type"),
                Name = (string)e.Attribute("Name"),
                Meta = (string)e.Attribute("Meta")
            }).ToList();
            callback(new Response<IList<Asset>> { Success = true, Data = assets });
        }

        public string GetUniqueIdentifier()
        {
            return Environment.MachineName;
        }
        #endregion
    }
}
