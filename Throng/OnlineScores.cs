namespace Throng
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using Arands.Core;

	using Mogade;

	/// <summary>
	/// Static front for the Mogade client. Requests are queued to the thread pool so callers never
	/// block on them.
	/// </summary>
	public static class OnlineScores
	{
		private static IMogadeClient mogadeLeaderboards;
		private static IMogadeClient mogadeStats;
		private static Dictionary<int, string> leaderboardMap;

		static Score lastScore;
		static Ranks lastRanks;
		static LeaderboardScores lastScores;
		
		static IList<Asset> assets;
		static bool assetsRefreshed;

		public static Action OnAssetsRefreshed;

		/// <summary>
		/// Also true before the first refresh, because assetsRefreshed starts false.
		/// </summary>
		public static bool AssetsAreRefreshing {
			get { return ! assetsRefreshed; }
		}

		/// <summary>
		/// A failed refresh keeps the previous list, so this stays true once any refresh has
		/// succeeded.
		/// </summary>
		public static bool AssetsAreAvailable { get { return (assets != null); } }

		/// <summary>
		/// Both fields hold the same client after Initialise. Before that this is null.
		/// </summary>
		public static IMogadeClient Mogade {
			get {
				if (mogadeStats != null) {
					return mogadeStats;
				}
				return mogadeLeaderboards;
			}
		}
	
		#region externally called stat logging methods
		#region init methods
		public static void Initialise()
		{
			ConnectionStatus.RefreshStatusSynchronous();
			
			//create client and log a session start
			mogadeStats = MogadeClient.Initialize("YOUR_MOGADE_GAME_ID", "YOUR_MOGADE_SECRET");
			// Logs the session start before the asset request and the start stat.
			mogadeStats.LogApplicationStart();

			//leaderboards share the stats client
			mogadeLeaderboards = mogadeStats;
			
			//get the assets (daily message etc)
			RefreshAssets();

			// Keys are the table numbers callers pass in. An unknown table throws
			// KeyNotFoundException in the caller's thread, before anything is queued.
			leaderboardMap = new Dictionary<int, string>();
			leaderboardMap.Add(11, "YOUR_LEADERBOARD_ID_1");
			leaderboardMap.Add(21, "YOUR_LEADERBOARD_ID_2");
			leaderboardMap.Add(31, "YOUR_LEADERBOARD_ID_3");
			leaderboardMap.Add(41, "YOUR_LEADERBOARD_ID_4");
			leaderboardMap.Add(51, "YOUR_LEADERBOARD_ID_5");
			leaderboardMap.Add(61, "YOUR_LEADERBOARD_ID_6");
			leaderboardMap.Add(71, "YOUR_LEADERBOARD_ID_7");

			// log whether this is a free or paid start
			LogStat(MainMenuScreen.IsFreeVersion ? CustomStat.StartFree : CustomStat.StartPaid);

		}

		public static void LogStat(CustomStat stat)
		{
			// Boxed as int because WaitCallback takes an object.
			ThreadPool.QueueUserWorkItem(new WaitCallback(LogStatWorker), (int)stat);
		}

		static void LogStatWorker(object statObj)
		{
			var stat = (int)statObj;
			mogadeStats.LogCustomStat(stat);
		}
		
		#endregion

		#region assets methods
		//doing the assets thing here means we don't have to worry about the occasional null response issues
		private static void GotAssetsCallback(Response<IList<Asset>> assetResponse)
		{
			// On failure the old assets stay, but refreshed is still set and the callback still
			// fires, so waiters never hang.
			if (assetResponse.Success) {
				assets = assetResponse.Data;
			}
			assetsRefreshed = true;

			if (OnAssetsRefreshed != null) {
				OnAssetsRefreshed();
			}
		}

		public static void RefreshAssets()
		{
			// Cleared before the request so AssetsAreRefreshing reads true until the callback
			// runs.
			assetsRefreshed = false;
			mogadeStats.GetAssets(GotAssetsCallback);
		}

		public static bool TryGetAssetValue(string assetName, out double val)
		{
			// this will simply return zero if the value isn't found
			// currently this is only called when checking pack UnlockLevel
			if (assets != null) {
				foreach (var asset in assets) {
					if (asset.Type == (int)AssetType.Float && asset.Name == assetName) {
						// Only the first Float asset with this name is tried. If its meta does not
						// parse, val is 0 and false is returned.
						return double.TryParse(asset.Meta, out val);
					}
				}
			}

			// No assets loaded or no match gives 0 and false.
			val = 0;
			return false;
		}
		
		public static List<KeyValuePair<string,string>> GetAssetMetasByType(AssetType assetType)
		{
			// this will return a valid list of metas if the asset is found
			// currently used to look up cheats when entering them
			var metaList = new List<KeyValuePair<string,string>>();
			// Always returns a list, empty when assets are not loaded.
			if (assets != null) {
				foreach (var asset in assets) {
					if (asset.Type == (int)assetType) {
						var meta = new KeyValuePair<string,string>(asset.Name, asset.Meta);
						metaList.Add(meta);
					}
				}
			}
			return metaList;
		}

		public static string GetAssetMeta(string assetName) 
		{
			// this will return a valid meta if the asset is found
			// currently only used when getting the daily message
			if (assets != null) {
				foreach (var asset in assets) {
					// Matches by name with any type, and the first match wins. Null when absent or
					// assets are not loaded.
					if (asset.Name == assetName) {
						return asset.Meta;
					}
				}
			}
			return null;
		}

		#endregion
		#endregion


		#region internal teminology conversion methods (leaderboards)
		public static void SetScore(string playerName, int table, int roundId, int score, DateTime date, Action<Response<SavedScore>> ranksResponseCallback)
		{
			lastScore = new Score() { 
				Dated = date , 
				Data = roundId.ToString(), 
				Points = score, 
				UserName = playerName
			};
			
			// Ranks from an earlier submission are dropped for each new score.
			lastRanks = null;
			
			var prm = new SaveScoreParams()
			{
				LeaderboardID = leaderboardMap[table], 
				Score = lastScore, 
				ResponseAction = ranksResponseCallback
			};
			
			ThreadPool.QueueUserWorkItem(new WaitCallback(SetScoreWorker), prm);
		}
		
		static void SetScoreWorker(object prms)
		{
			var p = prms as SaveScoreParams;
			mogadeLeaderboards.SaveScore(p.LeaderboardID, p.Score, p.ResponseAction);
		}
		
		class SaveScoreParams
		{
			public string LeaderboardID;
			public Score Score;
			public Action<Response<SavedScore>> ResponseAction;
		}


		public static void GetLeaderboardCount(int table, LeaderboardScope scope, Action<Response<IntClass>> countResponseCallback)
		{
			var prm = new GetLeaderboardCountParams()
			{
				LeaderboardID = leaderboardMap[table],
				Scope = scope,
				ResponseAction = countResponseCallback
			};

			ThreadPool.QueueUserWorkItem(new WaitCallback(GetLeaderboardCountWorker), prm);
		}

		static void GetLeaderboardCountWorker(object prms)
		{
			var p = prms as GetLeaderboardCountParams;
			mogadeLeaderboards.GetLeaderboardCount(p.LeaderboardID, p.Scope, p.ResponseAction);
		}

		class GetLeaderboardCountParams
		{
			public string LeaderboardID;
			public LeaderboardScope Scope;
			public Action<Response<IntClass>> ResponseAction;
		}
		
		public static void GetLeaderboard(int table, LeaderboardScope scope, int page, int records, Action<Response<LeaderboardScores>> callback)
		{
			var prm = new GetLeaderboardParams()
			{
				LeaderboardID = leaderboardMap[table], 
				Scope = scope,
				UserName = null,
				Page = page,
				Records = records,
				ResponseAction = callback
			};
			
			ThreadPool.QueueUserWorkItem(new WaitCallback(GetLeaderboardWorker), prm);
		}
		
		static void GetLeaderboardWorker(object prms)
		{
			var p = prms as GetLeaderboardParams;
			mogadeLeaderboards.GetLeaderboard(p.LeaderboardID, p.Scope, p.Page, p.Records, p.ResponseAction);
		}
	
		public static void GetUserScores(int table, LeaderboardScope scope, string userName, Action<Response<LeaderboardScores>> callback)
		{
			var prm = new GetLeaderboardParams()
			{
				LeaderboardID = leaderboardMap[table], 
				Scope = scope,
				UserName = userName,
				Page = 0,
				Records = 1,
				ResponseAction = callback
			};
			
			ThreadPool.QueueUserWorkItem(new WaitCallback(GetUserScoresWorker), prm);
		}
		
		static void GetUserScoresWorker(object prms)
		{
			var p = prms as GetLeaderboardParams;
			// User-name overload with Records 1, so Page is not used on this path.
			mogadeLeaderboards.GetLeaderboard(p.LeaderboardID, p.Scope, p.UserName, p.Records, p.ResponseAction);
		}
		
		class GetLeaderboardParams
		{
			public string LeaderboardID;
			public LeaderboardScope Scope;
			public string UserName;
			public int Page;
			public int Records;
			public Action<Response<LeaderboardScores>> ResponseAction;
		}
		
		public static void GetRanks(int table, string userName, Action<Response<Ranks>> callback)
		{
			var prm = new GetRanksParams()
			{
				LeaderboardID = leaderboardMap[table], UserName = userName, ResponseAction = callback
			};
			
			ThreadPool.QueueUserWorkItem(new WaitCallback(GetRanksWorker), prm);
		}
		
		static void GetRanksWorker(object prms)
		{
			var p = prms as GetRanksParams;
			mogadeLeaderboards.GetRanks(p.LeaderboardID, p.UserName, p.ResponseAction);
		}
		
		class GetRanksParams
		{
			public string LeaderboardID;
			public string UserName;
			public Action<Response<Ranks>> ResponseAction;
		}
		#endregion

		/// <summary>
		/// Custom assets are used by the game for the following:
		/// * dailyMessageGameOne; string gets converted into game sentences
		/// * dailyMessageGameTwo; string gets converted into game sentences
		/// * packUnlockLevel; float is lower bound of completed games where the pack is unlocked - should not exceed 3 (so once zero completed games are required, all packs are unlocked)
		/// * packCost; float gets converted into the proper dollar/pound or whatever cost
		/// * packSaleCost; float - saved this level for future endeavours, not at time of writing
		/// * packLink; string gets converted into upsell game sentences, will display the pack unlock levels on links without a link attached
		/// * dailyMessageGameCify; string gets converted into game sentences
		/// * cheat; string meta is value entered into the code (always divided by 10) controls whether the cheat is available or not.
		/// </summary>
		public enum AssetType
		{
			/// <summary>
			/// Compared as ints with asset.Type, so existing members must keep their order: Float
			/// is 1, String is 2 and DailyMessage is 3.
			/// </summary>
			None = 0, // not to be used (internal system value)
			Float,
			String,

			DailyMessage, 
			DailyMessageDownload, 
		}

	
		/// <summary>
		/// Keeping the stats codes here seems a little cleaner.
		/// The mogade web admin allows us to name the logged stats, so we just log the numbers here.
		/// </summary>
		public enum CustomStat
		{
			// iOS/Android only!
			FullVersionTapped = 1,

			MessageTapped = 2, // also iOS (auto-opens upgrade screen)
			GameCompleted = 3, // includes cheatered play-throughs
			StatsViewed = 4, // iOS only
			HighscoresViewed = 5, // iOS only

			// free/paid start for winphone (mostly a.b tests)
			StartFree = 6,
			StartPaid = 7,

			AdForcedNext = 8,
			AdShownAdmob = 9,
			AdFailedAdmob = 10,
			AdShownRevmob = 11,
			AdFailedRevmob = 12,
			AdShownInneractive = 13,
			AdFailedInneractive = 14,
			AdShownHouse = 15,

			// new ones
			AdShownBuddiz = 16,
			/// <summary>
			/// New stats take the next unused number. Existing values must never change because the
			/// server names stats by number.
			/// </summary>
			AdFailedBuddiz = 17,
		}
	}
}
