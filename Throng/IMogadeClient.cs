/*
 * Declares the leaderboard, rank, achievement, logging and account calls a Mogade client offers.
 * Most methods return void and hand their result to a callback that receives a Response wrapping
 * the typed payload, so callers must act on results inside that callback.
 */
using System;
using System.Collections.Generic;
using Mogade;

namespace Throng
{
    public interface IMogadeClient
    {
        IDriver Driver { get; }
        String ApiVersion { get; }
        void SaveScore(String leaderboardId, Score score, Action<Response<SavedScore>> callback);
        /// <summary>
        /// The GetLeaderboard overloads differ in their inputs: this one takes only a page, and the
        /// next also takes a records count.
        /// </summary>
        void GetLeaderboard(String leaderboardId, LeaderboardScope scope, Int32 page, Action<Response<LeaderboardScores>> callback);
        void GetLeaderboard(String leaderboardId, LeaderboardScope scope, Int32 page, Int32 records, Action<Response<LeaderboardScores>> callback);
        void GetLeaderboardWithPlayerStats(String leaderboardId, LeaderboardScope scope, String userName, Int32 page, Int32 records, Action<Response<LeaderboardScoresWithPlayerStats>> callback);
        void GetPlayerScore(String leaderboardId, LeaderboardScope scope, String userName, Action<Response<Score>> callback);
        /// <summary>
        /// This overload takes a userName and records count instead of a page.
        /// </summary>
        void GetLeaderboard(String leaderboardId, LeaderboardScope scope, String userName, Int32 records, Action<Response<LeaderboardScores>> callback);
        void GetLeaderboardCount(String leaderboardId, LeaderboardScope scope, Action<Response<IntClass>> callback);
        void GetRivals(String leaderboardId, LeaderboardScope scope, String userName, Action<Response<IList<Score>>> callback);
        /// <summary>
        /// GetRanks yields Ranks across scopes and GetRank one IntClass for a single scope; these
        /// overloads look up by user name.
        /// </summary>
        void GetRanks(String leaderboardId, String userName, Action<Response<Ranks>> callback);
        void GetRank(String leaderboardId, String userName, LeaderboardScope scope, Action<Response<IntClass>> callback);
        void GetRanks(String leaderboardId, String userName, LeaderboardScope[] scopes , Action<Response<Ranks>> callback);
        /// <summary>
        /// These rank overloads take a raw score value instead of a user name.
        /// </summary>
        void GetRanks(String leaderboardId, Int32 score, Action<Response<Ranks>> callback);
        void GetRank(String leaderboardId, Int32 score, LeaderboardScope scope, Action<Response<IntClass>> callback);
        void GetRanks(String leaderboardId, Int32 score, LeaderboardScope[] scopes, Action<Response<Ranks>> callback);

        void GetAchievements(Action<Response<ICollection<Achievement>>> callback);
        void GetEarnedAchievements(String userName, Action<Response<ICollection<String>>> callback);
        void AchievementEarned(String achievementId, String userName, Action<Response<Achievement>> callback);

        /// <summary>
        /// The logging calls take no callback, so callers get no response from them.
        /// </summary>
        void LogApplicationStart();
        void LogCustomStat(Int32 index);
        void LogError(String subject, String details);

        void GetAssets(Action<Response<IList<Asset>>> callback);
        void Rename(String currentUserName, String newUserName, Action<Response<BoolClass>> callback);
        /// <summary>
        /// Unlike the other calls, this returns its String directly rather than through a callback.
        /// </summary>
        String GetUniqueIdentifier();
    }
}
