/*
 * Keeps the game's high score tables in memory and saves the local tables to a binary file through
 * an EasyStorage save device. Each table is a list of Highscore entries kept in the entries' own
 * order (score, then round, then date, then name), with duplicates removed and at most ten entries
 * per list. Callers ask IsScoreHigh before SetNewScore, read tables back with GetHighestScore or
 * GetHighscores, and clear everything with ClearHighscores. Loading and saving only set flags; the
 * work happens on the next Update, and only while the component is enabled and a save device is
 * assigned.
 */
using System;
using System.Collections.Generic;
using EasyStorage;
using System.IO;
using Arands.Core;
using Microsoft.Xna.Framework;

namespace Highscores
{
	public class HighscoreComponent : GameComponent
	{
		/// <summary>
		/// Predicate used by Find to pick a matching element.
		/// </summary>
		public delegate bool FilterFunc<T>(T t);

		public static string HostType = "Win32";
		
		private const int MaxScoresPerTable = 10;
		private const byte Version = 1;
		
		/// <summary>
		/// Written as the first int of the save file and used as the highest version the loader
		/// accepts.
		/// </summary>
		private static int CURRENT_VERSION = Version;
		
		private bool hasReadFile_;
		private bool saveSoon_;
		private string titleName_;

		/// <summary>
		/// Points at the most recently constructed instance, since the constructor overwrites it.
		/// </summary>
		public static HighscoreComponent Global;
		
		public bool HasReadFile { get { return hasReadFile_; } }

		#region loading
		
		/// <summary>
		/// Starts true so the first Update that has a save device loads the file; it is also set
		/// again when a device is first assigned.
		/// </summary>
		private bool userWantsToLoad_ = true;

		#endregion

		#region persisting and sharing scores
		
		private ISaveDevice storage_;
		private bool clearOne_ = false;

		#endregion

		/// <summary>
		/// Counts down in seconds in Update.
		/// </summary>
		private float backoffTime_ = 1.0f;
		/// <summary>
		/// Maps table id to that table's entries; only this dictionary is written to the save file.
		/// </summary>
		private Dictionary<int, List<Highscore>> scoresLocal_ = new Dictionary<int, List<Highscore>>(32);
		private Dictionary<int, List<Highscore>> scoresFriends_ = new Dictionary<int, List<Highscore>>(32);
		private Dictionary<int, List<Highscore>> scoresAggregate_ = new Dictionary<int, List<Highscore>>(32);
		private Dictionary<int, List<Highscore>> scoresGlobal_ = new Dictionary<int, List<Highscore>>(32);

		public Stack<Highscore> Pool = new Stack<Highscore>();

		public HighscoreComponent(Game g, string titleName)
			: base(g)
		{
			titleName_ = titleName;
			Global = this;
		}

		/// <summary>
		/// Ranks by score first and then by round, as the table is sorted, and counts only strictly
		/// better entries, so a tie with the tenth entry still qualifies. Asking about an unknown
		/// table creates an empty list for it.
		/// </summary>
		public bool IsScoreHigh(int tableId, int round, long score)
		{
			// An unknown table counts as empty, so any score qualifies for it.
			List<Highscore> l;
			if (!scoresLocal_.TryGetValue(tableId, out l))
			{
				l = new List<Highscore>(20);
				scoresLocal_.Add(tableId, l);
			}

			if (l.Count < MaxScoresPerTable)
			{
				return true;
			}

			// Example: with ten entries that all have a better score, higher ends at 10 and the
			// score does not qualify.
			int higher = 0;
			foreach (Highscore h in l)
			{
				if ((h.Score > score) ||
					(h.Score == score && h.Round > round))
					higher++;
			}

			return higher < MaxScoresPerTable;			
		}

		/// <summary>
		/// Adds the score, keeps the table sorted and pruned to its best ten, and marks it to be
		/// saved on the next Update.
		/// </summary>
		public Highscore SetNewScore(string name, int tableId, int round, long score, DateTime date)
		{
			List<Highscore> l;
			if (!scoresLocal_.TryGetValue(tableId, out l))
			{
				l = new List<Highscore>(20);
				scoresLocal_.Add(tableId, l);
			}

            // The new entry is marked local, so when SortAndPruneScoreList meets a duplicate it
            // keeps this entry and drops the older copy.
            Highscore hs = new Highscore();
            hs.TableId = tableId;
            hs.Round = round;
            hs.Gamer = name;
            hs.Score = score;
            hs.When = date.Ticks;
			hs.IsLocal = true;
			l.Add(hs);
			// Sorting and pruning can drop the new entry from the list when it ranks eleventh, but
			// it is still returned.
			SortAndPruneScoreList(l);
            saveSoon_ = true;

			return hs;
        }

		/// <summary>
		/// Returns the first entry of the chosen list, which is the best one once the list has been
		/// sorted. Any other mode leaves the list null and gives null.
		/// </summary>
		public Highscore GetHighestScore(int tableId, HighscoreMode mode)
		{
			List<Highscore> list = null;
			switch (mode)
			{
				case HighscoreMode.Local:
					scoresLocal_.TryGetValue(tableId, out list);
					break;
				case HighscoreMode.Friends:
					scoresFriends_.TryGetValue(tableId, out list);
					break;
				case HighscoreMode.Global:
					scoresGlobal_.TryGetValue(tableId, out list);
					break;
			}

			if (list != null && list.Count > 0)
				return list[0];
			return null;
		}

		/// <summary>
		/// Looks only at the local table and returns the first entry in list order whose name is
		/// equal, so on a sorted list that is the player's best score.
		/// </summary>
		public Highscore GetHighestScore(int tableId, string name)
		{
			List<Highscore> list = null;
			scoresLocal_.TryGetValue(tableId, out list);

			if (list != null && list.Count > 0)
			{
				foreach (Highscore h in list)
				{
					if (h.Gamer == name)
					{
						return h;
					}
				}
			}
			return null;
		}
		
        /// <summary>
        /// Fills the caller's array from the front and returns how many slots hold scores. An
        /// unknown table or an unhandled mode returns 0 and leaves the array as it was.
        /// </summary>
        public int GetHighscores(int tableId, Highscore[] space, HighscoreMode mode)
        {
			List<Highscore> list = null;
			switch (mode)
			{
				case HighscoreMode.Local:
					scoresLocal_.TryGetValue(tableId, out list);
					break;
				case HighscoreMode.Friends:
					scoresFriends_.TryGetValue(tableId, out list);
					break;
				case HighscoreMode.Global:
					scoresGlobal_.TryGetValue(tableId, out list);
					break;
			}

            // Copy any scores from the table to the array "space" and return the number of copied values
            if (list != null)
            {
				int n = Math.Min(space.Length, list.Count);
                // Runs over the whole array so that slots past n are set to null. Example: a
                // 10-slot array and 3 scores gives slots 0 to 2 filled, 7 nulls, and a return of
                // 3.
                for (int i = 0; i != space.Length; ++i)
                {
                    space[i] = (i < n) ? list[i] : null;
                }
                return n;
            }
            return 0;
        }

		/// <summary>
		/// Returns the first element that func accepts, cast with "as". A match that is not a
		/// GameComponent therefore also returns null.
		/// </summary>
		public static GameComponent Find<T>(IEnumerable<T> collection, FilterFunc<T> func) where T : class
		{
			foreach (T o in collection)
			{
				if (func(o))
				{
					return o as GameComponent;
				}
			}
			return null;
		}

		#region stopping it all
		
		protected override void Dispose(bool disposing)
		{
			StopImmediately();
			base.Dispose(disposing);
		}

		/// <summary>
		/// On disable the stop routine runs; Update already returns early while disabled, so no
		/// load or save takes place.
		/// </summary>
		protected override void OnEnabledChanged(object sender, EventArgs args)
		{
			base.OnEnabledChanged(sender, args);
			if (!Enabled)
			{
				StopImmediately();
			}
		}
		
		private void StopImmediately()
		{
		}
		
		#endregion
		#region persistence
		
		/// <summary>
		/// Replaces all four dictionaries instead of clearing them, and requests a save so the file
		/// is overwritten with an empty set of tables.
		/// </summary>
		public void ClearHighscores()
		{
			clearOne_ = true;

			scoresAggregate_ = new Dictionary<int, List<Highscore>>();
			scoresGlobal_    = new Dictionary<int, List<Highscore>>();
			scoresLocal_     = new Dictionary<int, List<Highscore>>();
			scoresFriends_   = new Dictionary<int, List<Highscore>>();

			saveSoon_ = true;
		}

		/// <summary>
		/// Writes the file layout: version, table count, then for each table its id, its entry
		/// count and the entries in Highscore.Write order. LoadLocalScoresBinary reads the same
		/// layout back.
		/// </summary>
		void SaveScoresBinary(Stream s, Dictionary<int, List<Highscore>> scoresDictionary)
		{
			BinaryWriter writer = new BinaryWriter(s);

			writer.Write(CURRENT_VERSION);
			writer.Write(scoresDictionary.Count);

			foreach (KeyValuePair<int, List<Highscore>> table in scoresDictionary)
			{
				writer.Write(table.Key);
				writer.Write(table.Value.Count);
				foreach (Highscore h in table.Value)
				{
					h.Write(writer);
				}
			}
			writer.Flush();
		}
		
		/// <summary>
		/// Only a change from no device to a device requests a load. Replacing one device with
		/// another does not reload.
		/// </summary>
		public ISaveDevice SaveDevice
		{
			get { return storage_; }
			set
			{
				if (storage_ == null && value != null)
				{
		            userWantsToLoad_ = true;
		        }
            	storage_ = value;
			}
		}

		/// <summary>
		/// Each entry read is added to both the global and the local list for its table, so the two
		/// lists share the same objects. Entries are appended without sorting or pruning.
		/// </summary>
		void LoadLocalScoresBinary(Stream s)
		{
			BinaryReader reader = new BinaryReader(s);

			try
			{
				// A version outside 1 to CURRENT_VERSION throws, and the catch below handles it
				// like any other read error.
				int version = reader.ReadInt32();
				if (version < 1 || version > CURRENT_VERSION)
				{
					throw new InvalidOperationException("Could not load invalid score data");
				}

				// data is  tableid, number <HighScore>
				int nTables = reader.ReadInt32(); // tables (table)
				for (int j = 0; j < nTables; j++)
				{
					int tableid = reader.ReadInt32();
					int scores = reader.ReadInt32(); // the count
					List<Highscore> scoresGlobal;
					if (!scoresGlobal_.TryGetValue(tableid, out scoresGlobal))
					{
						scoresGlobal = new List<Highscore>();
						scoresGlobal_.Add(tableid, scoresGlobal);
					}
					List<Highscore> scoresLocal;
					if (!scoresLocal_.TryGetValue(tableid, out scoresLocal))
					{
						scoresLocal = new List<Highscore>();
						scoresLocal_.Add(tableid, scoresLocal);
					}
					for (int i = 0; i < scores; i++)
					{
						Highscore h = new Highscore();
						h.Read(reader);
						h.IsLocal = true;
						scoresGlobal.Add(h);
						scoresLocal.Add(h);
					}
				}
			}
			catch (Exception)
			{
				// corrupt file
				ClearHighscores();
			}
		}

		#endregion

		/// <summary>
		/// Runs a pending load before a pending save in the same frame, so a save never overwrites
		/// a file that has not been read yet. Without a device, pending requests are dropped
		/// instead of waiting.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if (!Enabled)
				return;

			if (userWantsToLoad_ || saveSoon_)
			{
				if (storage_ == null)
				{
					userWantsToLoad_ = false;
					saveSoon_ = false;
				}
				else
				{
					try
					{
						if (userWantsToLoad_)
						{
							string filename = "local_scores.dat";

							// A missing file is not an error: the load request is simply cleared
							// and the tables stay as they are.
							if (storage_.FileExists(Engine.Instance.GameName, filename))
								storage_.Load(Engine.Instance.GameName, filename, LoadLocalScoresBinary);
							
							userWantsToLoad_ = false;

						}
                        if (saveSoon_)
						{
							// The save holds the device's monitor while it runs.
							lock (storage_)
							{
								string filename = "local_scores.dat";
								storage_.Save(Engine.Instance.GameName, filename, (Stream s) => { SaveScoresBinary(s, scoresLocal_); });
							}					
						
                        	saveSoon_ = false;
						}
						// Set after any successful load or save pass, including one where the file
						// did not exist.
						hasReadFile_ = true;
						clearOne_ = false;
					}
					catch (Exception)
					{
						// a failed load/save drops the storage device
						storage_ = null;
						userWantsToLoad_ = false;
						saveSoon_ = false;
					}
				}
			}

			base	.Update(gameTime);

			// Can end slightly below zero, since it subtracts a whole frame's elapsed time.
			if (backoffTime_ > 0)
			{
				backoffTime_ -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			}
		}

		/// <summary>
		/// Appends each level into the next: local into friends, friends into global, global into
		/// aggregate. Each pass sorts and prunes the source list it read from. HighscoresChanged is
		/// raised only if the aggregate dictionary ends up non-empty.
		/// </summary>
		private void AggregateScores()
		{
			scoresAggregate_.Clear();

			// "friends" are just local
			foreach (KeyValuePair<int, List<Highscore>> pair in scoresLocal_)
			{
				List<Highscore> list;
				if (!scoresFriends_.TryGetValue(pair.Key, out list))
				{
					list = new List<Highscore>();
					scoresFriends_.Add(pair.Key, list);
				}
				list.AddRange(pair.Value);
				SortAndPruneScoreList(pair.Value);
			}

            foreach (KeyValuePair<int, List<Highscore>> pair in scoresFriends_)
            {
                List<Highscore> list;
                if (!scoresGlobal_.TryGetValue(pair.Key, out list))
                {
                    list = new List<Highscore>();
                    scoresGlobal_.Add(pair.Key, list);
                }
                list.AddRange(pair.Value);
                SortAndPruneScoreList(pair.Value);
            }
			
            foreach (KeyValuePair<int, List<Highscore>> pair in scoresGlobal_)
            {
                List<Highscore> list;
                if (!scoresAggregate_.TryGetValue(pair.Key, out list))
                {
                    list = new List<Highscore>();
                    scoresAggregate_.Add(pair.Key, list);
                }
                list.AddRange(pair.Value);
                SortAndPruneScoreList(pair.Value);
            }
			
			if (HighscoresChanged != null && scoresAggregate_.Count > 0)
				HighscoresChanged(this);
		}

		/// <summary>
		/// After sorting, entries that compare equal sit next to each other, so one pass over
		/// adjacent pairs finds every duplicate.
		/// </summary>
		private static void SortAndPruneScoreList(List<Highscore> hsList)
		{
			if (hsList.Count > 0)
			{
				hsList.Sort();
				
				int c = hsList.Count;
				// there may be duplicates after we merged lists
				Highscore b = hsList[0];
				for (int i = 1; i != c; i++)
				{
					Highscore a = hsList[i];
					
					bool dupe = false;
					if (a == null && b == null)
						dupe = true;
					else if (a != null && b != null)
						dupe = a.CompareTo(b) == 0;

					// Of two equal entries, a non-local later entry is removed; otherwise the
					// earlier one is removed, so a local copy wins over a merged one. Decrementing
					// i and c keeps the scan on the same index after the shift.
					if (dupe)
					{
						if (!a.IsLocal)
							hsList.RemoveAt(i);
						else
							hsList.RemoveAt(i-1);
						i--;
						c--;
					}
					else
					{
						b = a;
					}
				}
				// Example: 12 entries left after duplicate removal gives RemoveRange(10, 2),
				// keeping the best ten.
				if (hsList.Count > MaxScoresPerTable)
				{
					hsList.RemoveRange(MaxScoresPerTable, hsList.Count - MaxScoresPerTable);
				}
			}
		}

        public event HighscoresChanged HighscoresChanged;
	}
	
    public class Highscore : IComparable<Highscore>
    {
		public bool IsLocal;
		public int TableId;
        public int Round;
        public long Score;
        public string Gamer;
		public long When;

        /// <summary>
        /// Field order here must match Read exactly, since the stream has no field markers.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
			writer.Write(When);
			writer.Write(Gamer);
            writer.Write(Score);
            writer.Write(Round);
			writer.Write(TableId);
        }
        public void Read(BinaryReader reader)
        {
            When = reader.ReadInt64();
            Gamer = reader.ReadString();
            Score = reader.ReadInt64();
            Round = reader.ReadInt32();
			TableId = reader.ReadInt32();
        }

		/// <summary>
		/// Higher score sorts first, then higher round, then the earlier When, then names in
		/// descending order. Two entries compare equal only when all four match, which is what
		/// SortAndPruneScoreList treats as a duplicate. A null argument sorts after this instance.
		/// </summary>
		public int CompareTo(Highscore other)
		{
			if (other == null)
				return -1;
			if (other.Score > Score)
				return 1;
			if (other.Score < Score)
				return -1;

			if (other.Round > Round)
				return 1;
			if (other.Round < Round)
				return -1;

			if (other.When < When)
				return 1;
			if (other.When > When)
				return -1;

			return other.Gamer.CompareTo(Gamer);
		}

    }
	
	/// <summary>
	/// Holds a fixed-size array of entries for one table.
	/// </summary>
	public class HighscoreTable
	{
		public Highscore[] Scores;
		public HighscoreTable(int capacity)
		{
			Scores = new Highscore[capacity];
		}
	}
	/// <summary>
	/// Maps table ids to their HighscoreTable.
	/// </summary>
	public class HighscoreBlock
	{
		public Dictionary<int, HighscoreTable> Tables;
		public HighscoreBlock(int capacity)
		{
			Tables = new Dictionary<int, HighscoreTable>(capacity);
		}
	}
}
