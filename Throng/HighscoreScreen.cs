/*
 * Shows high-score tables in pages of ten rows, either from the local HighscoreComponent store
 * (scope 0) or from an online leaderboard through OnlineScores. Level, player count, scope and
 * page each have a target value set by the buttons and a current value for what was last loaded.
 * RefreshScores compares the two. For an online scope it first requests an entry count;
 * OnlineScoresCountCallback sets the page total and calls RefreshScores again to fetch the page
 * itself. OnlineScoresCallback fills the rows and refreshes again if a target changed while the
 * request was pending. scoreQueryActive allows one online request at a time, and Update drops back
 * to local scores if a request runs too long.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Arands.Core;
using Arands.GameState;
using Arands.Util;
using Highscores;
using Mogade;

namespace Throng
{
	public class HighscoreScreen : MenuScreen
	{
		/// <summary>
		/// Also used as the multiplier in the table id encoding (level * 10 + players), not only as
		/// the row count.
		/// </summary>
		private const int MAX_SCORES_PER_PAGE = 10;
		/// <summary>
		/// The online page count is capped at 20, so ranks above 200 (20 pages of 10) cannot be
		/// reached; OnRanksUpdated uses the same 200 limit.
		/// </summary>
		private const int MAX_PAGES = 20;

		public int CurrentLevelId;
		private int targetLevelId;
		public int NumPlayers = 1;
		/// <summary>
		/// Each id is level * 10 + player count, so 31 is level 3 with 1 player. targetTableId and
		/// currentTableId index this array; they are not ids themselves.
		/// </summary>
		private int[] tableIds = new int[]{ 11, 21, 31, 41, 51, 61, 71 };
		private int targetTableId = 0;
		private int currentTableId = 0;
		private int currentPageId = 1;
		/// <summary>
		/// Indexed by scope id: 0 is local and the rest are LeaderboardScope values. Each scope
		/// keeps its own selected page.
		/// </summary>
		private int[] targetPageId = new int[] { 1, 1, 1, 1 };
		/// <summary>
		/// Page totals per scope. Local (index 0) is fixed at one page. The online entries start at
		/// the cap and are replaced when a count answer arrives.
		/// </summary>
		private int[] currentMaxPages = new int[] { 1, MAX_PAGES, MAX_PAGES, MAX_PAGES};

		public Highscore LastHighscoreEntry;

		private bool scoreQueryActive = false;
		private double scoreQueryStartTime;
		/// <summary>
		/// Ranks from the last rank query or score submit. OnRanksUpdated reads them to choose a
		/// scope and a page.
		/// </summary>
		private Ranks lastHighscoreRanks;
		/// <summary>
		/// When true, OnRanksUpdated may move the view to the scope where the player ranks. When
		/// false, only the stored page numbers change.
		/// </summary>
		private bool shouldSwitchScope = true;

		private int currentScopeId;
		private int targetScopeId;

		Component2DText txtBtnScope;
		Component2DText txtBtnPage;
		Component2DText txtLoading;
		Component2DText[] txtRank = new Component2DText[MAX_SCORES_PER_PAGE];
		Component2DText[] txtName = new Component2DText[MAX_SCORES_PER_PAGE];
		Component2DText[] txtRound = new Component2DText[MAX_SCORES_PER_PAGE];
		Component2DText[] txtScore = new Component2DText[MAX_SCORES_PER_PAGE];
		Component2DText[] txtDate = new Component2DText[MAX_SCORES_PER_PAGE];

		ClickableAnimatedText btnScope;
		ClickableAnimatedText btnPage;
		ClickableAnimatedText btnLevel;

		ClickableDepressSprite scopeLeft;
		ClickableDepressSprite scopeRight;
		ClickableDepressSprite pageLeft;
		ClickableDepressSprite pageRight;
		ClickableDepressSprite levelLeft;
		ClickableDepressSprite levelRight;

		Component2DText txtBtnLevel;
		Highscore[] scores = new Highscore[MAX_SCORES_PER_PAGE];

		List<LevelStatus> levels;

		char[] dataSep = new char[] { '|' };
		Component2DText txtTitlePlayers;
		Component2DText txtViewMode;
		/// <summary>
		/// While true, Draw skips the score rows so rows that are only half rewritten are not
		/// drawn.
		/// </summary>
		bool isRefreshingText;

		HighscoreMode mode;

		public HighscoreScreen()
		{
			PassUpdate = false;
			PassDraw = true;
			TransitionTime = 0.2f;
			SfxScreenBack = "menu_back";

			minAspectRatio = 5f / 3f;
		}

		public string GetCurrentPlayerName()
		{
			return ProfileEditScreen.GetPlayerName();
		}
		public override object SaveState()
		{
			var state = new HighscoreScreenState();
			state.LastHighscoreEntry = LastHighscoreEntry;
			state.LevelId = targetLevelId;
			state.PlayerCount = NumPlayers;
			// The current scope is saved, not the target, so a restore shows what was loaded last.
			state.ScopeId = currentScopeId;
			for (int i = 0; i < 4; i++)
			{
				state.PageIds[i] = targetPageId[i];
				state.PageIdsMax[i] = currentMaxPages[i];
			}
			return state;
		}

		public override void RestoreState(object state)
		{
			var st = state as HighscoreScreenState;
			if (st != null)
			{
				LastHighscoreEntry = st.LastHighscoreEntry;
				targetLevelId = st.LevelId;
				NumPlayers = st.PlayerCount;
				targetScopeId = st.ScopeId;
				for (int i = 0; i < 4; i++)
				{
					targetPageId[i] = st.PageIds[i];
					currentMaxPages[i] = st.PageIdsMax[i];
				}
				// Rebuilds the table index from level and player count. For example, level 2 with
				// 1 player matches id 21, which is index 1.
				targetTableId = Array.FindIndex(tableIds, i => i == targetLevelId * MAX_SCORES_PER_PAGE + NumPlayers);
				// Setting the current scope and level to -1 makes them differ from the targets, so
				// RefreshScores starts again with a count request.
				currentScopeId = -1;
				CurrentLevelId = -1;
				RefreshScores();
			}
		}

		/// <summary>
		/// Stores the score locally first. When connected, it also submits it online, and
		/// MogadeScoreSetCallback then picks the scope and page that show the new entry.
		/// </summary>
		public void SetNewScore(string name, int levelId, int playerCount, int round, long score)
		{
			NumPlayers = playerCount;

			DateTime now = DateTime.Now;

			targetLevelId = levelId;
			targetTableId = Array.FindIndex(tableIds, i => i == targetLevelId * MAX_SCORES_PER_PAGE + NumPlayers);
			name = TruncateName(name);

			// The returned entry is kept so the refresh code can tint the matching row orange.
			LastHighscoreEntry = HighscoreComponent.Global.SetNewScore(name, tableIds[targetTableId], round, score, now);

			if (ConnectionStatus.IsConnected)
			{
				scoreQueryActive = true;
				scoreQueryStartTime = Engine.Instance.TimeTotal;
				// The online service takes an int, so the long score is narrowed here.
				OnlineScores.SetScore(name, tableIds[targetTableId], round, (int) score, now, MogadeScoreSetCallback);
			}
		}

		public void GetRanks(int levelId, int playerCount, bool switchScope)
		{
			if (scoreQueryActive)
				return;

			// Falls back to the local table when offline or when no player name is set. It also
			// does so when the level changed without switching scope while the local scope is
			// shown, because ranks there are not needed.
			if (!ConnectionStatus.IsConnected || string.IsNullOrEmpty(GetCurrentPlayerName()) || (!switchScope && targetScopeId == 0))
			{
				RefreshScores();
				return;
			}

			targetLevelId = levelId;
			if (targetLevelId < 1)
				targetLevelId = 1;
			NumPlayers = playerCount;
			// Uses the same level * 10 + players lookup as SetNewScore, after clamping the level
			// to at least 1.
			targetTableId = Array.FindIndex(tableIds, i => i == targetLevelId * MAX_SCORES_PER_PAGE + NumPlayers);

			scoreQueryActive = true;
			shouldSwitchScope = switchScope;
			scoreQueryStartTime = Engine.Instance.TimeTotal;
			OnlineScores.GetRanks(tableIds[targetTableId], GetCurrentPlayerName(), GotRanks);
		}

		private void GotRanks(Response<Ranks> ranksResponse)
		{
			if (ranksResponse.Success)
			{
				lastHighscoreRanks = ranksResponse.Data;
				// A rank query has no weekly or overall flags, so both are passed as true and any
				// scope with a rank within 200 can be chosen.
				OnRanksUpdated(true, true);
			}
			else
			{
				lastHighscoreRanks = null;
				if (IsActivated)
				{
					// Forces a count request on the next refresh, because the current scope no
					// longer matches any target.
					currentScopeId = -1;
					RefreshScores();
				}
			}
		}

		public override void Initialize()
		{
			ObjectSettingsFile = "Screens/HighScoreScreen";
			base.Initialize();

			ClickableAnimatedText btn = Get<ClickableAnimatedText>("BackText");
			btn.ClickedAction = BackClicked;
			btn.AnimationEnabled = false;
			btn.ExtraClickBorder = 10;

			var whiteBG = Engine.Instance.Content.Load<Texture2D>("UI\\ButtonBorderWhite");

			txtBtnLevel = Get<Component2DText>("OptionLevel");
			btnLevel = Get<ClickableAnimatedText>("WhiteOverlayLevel");
			btnLevel.SetButtonTexture(whiteBG, whiteBG);
			btnLevel.Enabled = false;

			levelLeft = Get<ClickableDepressSprite>("btnLevelLeft");
			levelLeft.ExtraClickBorder = 20;
			levelLeft.ClickedAction = LevelClickedLeft;
			levelRight = Get<ClickableDepressSprite>("btnLevelRight");
			levelRight.ExtraClickBorder = 20;
			levelRight.ClickedAction = LevelClickedRight;

			txtBtnPage = Get<Component2DText>("OptionPage");
			btnPage = Get<ClickableAnimatedText>("WhiteOverlayPage");
			btnPage.SetButtonTexture(whiteBG, whiteBG);
			btnPage.Enabled = false;

			pageLeft = Get<ClickableDepressSprite>("btnPageLeft");
			pageLeft.ExtraClickBorder = 20;
			pageLeft.ClickedAction = PageClickedLeft;
			pageRight = Get<ClickableDepressSprite>("btnPageRight");
			pageRight.ExtraClickBorder = 20;
			pageRight.ClickedAction = PageClickedRight;

			txtBtnScope = Get<Component2DText>("OptionScope");
			btnScope = Get<ClickableAnimatedText>("WhiteOverlayScope");
			btnScope.SetButtonTexture(whiteBG, whiteBG);
			btnScope.Enabled = false;

			scopeLeft = Get<ClickableDepressSprite>("btnScopeLeft");
			// The scope arrows are optional in the settings file, so their wiring is skipped when
			// they are absent.
			if (scopeLeft != null)
			{
				scopeLeft.ExtraClickBorder = 20;
				scopeLeft.ClickedAction = ScopeClickedLeft;
			}
			scopeRight = Get<ClickableDepressSprite>("btnScopeRight");
			if (scopeRight != null)
			{
				scopeRight.ExtraClickBorder = 20;
				scopeRight.ClickedAction = ScopeClickedRight;
			}

			Component2DText txtCaption;
			txtCaption = Get<Component2DText>("PageText");
			txtCaption.Text = Engine.Instance.Resources.GetString("HighScoresPage");
			txtCaption = Get<Component2DText>("ScopeText");
			txtCaption.Text = Engine.Instance.Resources.GetString("HighScoresScope");

			txtLoading = Get<Component2DText>("LoadingText");
			txtLoading.Visible = false;

			for (int i = 0; i < MAX_SCORES_PER_PAGE; ++i)
			{
				// Row components must be named Rank0 to Rank9, Name0 and so on. Draw also hides
				// them by these name prefixes.
				txtRank[i] = Get<Component2DText>("Rank" + i.ToString());
				txtName[i] = Get<Component2DText>("Name" + i.ToString());
				txtRound[i] = Get<Component2DText>("Round" + i.ToString());
				txtScore[i] = Get<Component2DText>("Score" + i.ToString());
				txtDate[i] = Get<Component2DText>("Date" + i.ToString());

				txtRank[i].Visible = false;
				txtName[i].Visible = false;
				txtRound[i].Visible = false;
				txtScore[i].Visible = false;
				txtDate[i].Visible = false;
			}

			// Starts on the all-time scope. OnActivate and RefreshScores switch to local when
			// there is no connection.
			currentScopeId = (int)LeaderboardScope.AllTime;
			targetScopeId = currentScopeId;
		}

		protected override void OnActivate ()
		{
			base.OnActivate ();

			// RefreshScores needs this list for level names and returns early until it is set.
			levels = GameSettings.Instance.Status.LevelLists[ThrongGameMode.Campaign];

			// Local changes refresh the table while it is shown; OnDeactivate unsubscribes.
			if (HighscoreComponent.Global != null)
			{
				HighscoreComponent.Global.HighscoresChanged += Global_HighscoresChanged;
			}

			if (!ConnectionStatus.IsConnected)
			{
				currentScopeId = 0;
				targetScopeId = 0;
			}

			// A query started before activation, for example by SetNewScore, is still pending. The
			// view keeps showing loading, and the query's callback fills the rows.
			if (scoreQueryActive)
			{
				isRefreshingText = true;
				txtLoading.Visible = true;
				for (int i = 0; i < MAX_SCORES_PER_PAGE; ++i)
				{
					txtRank[i].Visible = false;
					txtName[i].Visible = false;
					txtRound[i].Visible = false;
					txtScore[i].Visible = false;
					txtDate[i].Visible = false;
				}
				isRefreshingText = false;
			}
			else
			{
				RefreshScores();
			}

			if (ParentState != null && ParentState is MenuScreen)
			{
				(ParentState as MenuScreen).UpdateTransitionOut(1f, true);
			}
		}

		void Global_HighscoresChanged(HighscoreComponent sender)
		{
			RefreshScores();
		}

		protected override void OnDeactivate ()
		{
			if (HighscoreComponent.Global != null)
			{
				HighscoreComponent.Global.HighscoresChanged -= Global_HighscoresChanged;
			}
		}

		/// <summary>
		/// Rewrites the labels for the target level, players, scope and page, then loads rows. For
		/// an online scope it sends a count or page request. For local scope it fills the rows
		/// straight from the local store.
		/// </summary>
		public void RefreshScores()
		{
			if (HighscoreComponent.Global == null)
				return;

			if (levels == null)
				return;

			isRefreshingText = true;

			if (targetLevelId == 0)
			{
				targetLevelId = 1;
			}
			UpdateLevelName();

			// Update player count text
			if (txtTitlePlayers != null)
			{
				txtTitlePlayers.Text = string.Format("{0} Player{1}", NumPlayers, (NumPlayers > 1) ? "s" : "");
			}

			// Drops to local scope only once a connection check has finished and failed, not
			// before the first check.
			if (ConnectionStatus.HasChecked && !ConnectionStatus.IsConnected)
			{
				targetScopeId = 0;
			}

			if (targetScopeId == 0)
			{
				txtBtnScope.Text = Engine.Instance.Resources.GetString("HighScoresScopeLocal");
				txtBtnPage.Text = "1/1";
				txtLoading.Visible = false;
			}
			else
			{
				// The resource key is built from the scope's enum name, for example
				// HighScoresScopeDaily.
				txtBtnScope.Text = Engine.Instance.Resources.GetString("HighScoresScope" + (LeaderboardScope)targetScopeId);
				txtBtnPage.Text = string.Format("{0}/{1}", targetPageId[targetScopeId], currentMaxPages[targetScopeId]);
			}

			if (targetScopeId > 0)
			{
				scoreQueryActive = true;
				scoreQueryStartTime = Engine.Instance.TimeTotal;
				txtLoading.Visible = true;

				for (int i = 0; i < MAX_SCORES_PER_PAGE; ++i)
				{
					txtRank[i].Visible = false;
					txtName[i].Visible = false;
					txtRound[i].Visible = false;
					txtScore[i].Visible = false;
					txtDate[i].Visible = false;
				}

				// A changed scope or table needs a fresh entry count before a page can be
				// requested. The count callback records the new current values and calls back into
				// this method.
				if (targetScopeId != currentScopeId || targetTableId != currentTableId)
				{
					// first refresh - trigger a count refresh
					OnlineScores.GetLeaderboardCount(tableIds[targetTableId], (LeaderboardScope)targetScopeId, OnlineScoresCountCallback);
				}
				else
				{
					OnlineScores.GetLeaderboard(tableIds[targetTableId], (LeaderboardScope)targetScopeId, targetPageId[targetScopeId], MAX_SCORES_PER_PAGE, OnlineScoresCallback);
				}
			}
			else
			{
				scoreQueryActive = false;
				// Fills the shared scores array and returns how many entries are valid. Rows past
				// that count show only their rank number.
				int scoreLength = HighscoreComponent.Global.GetHighscores(tableIds[targetTableId], scores, mode);
				targetScopeId = 0;
				currentScopeId = 0;
				txtLoading.Visible = false;
				for (int i = 0; i < MAX_SCORES_PER_PAGE; ++i)
				{
					txtRank[i].Visible = true;
					txtName[i].Visible = i < scoreLength;
					txtRound[i].Visible = i < scoreLength;
					txtScore[i].Visible = i < scoreLength;
					txtDate[i].Visible = i < scoreLength;
					Color tintColor = Color.White;

					if (i < scoreLength)
					{
						txtName[i].Text = TextUtils.GetSupportedString(txtName[i].Font, scores[i].Gamer, ' ');
						txtRound[i].Text = scores[i].Round.ToString();
						txtScore[i].Text = scores[i].Score.ToString();
						// The local entry stores its time as ticks, which are turned back into a
						// date for display.
						txtDate[i].Text = new DateTime(scores[i].When).ToShortDateString();
						// Marks the row that equals the last saved entry, using CompareTo for
						// equality.
						if (LastHighscoreEntry != null && LastHighscoreEntry.CompareTo(scores[i]) == 0)
						{
							tintColor = Color.Orange;
						}
					}
					txtRank[i].Text = string.Format("{0}.", i + 1);
					txtRank[i].Tint = tintColor;
					txtName[i].Tint = tintColor;
					txtRound[i].Tint = tintColor;
					txtScore[i].Tint = tintColor;
					txtDate[i].Tint = tintColor;
				}
			}

			isRefreshingText = false;
		}

		public override void Draw()
		{
			if (!isRefreshingText)
			{
				base.Draw();
				return;
			}

			// Draw everything apart from the score rows when refreshing
			Engine.Instance.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, RasterizerState, null);
			// Same idea as the base draw, but text components whose names start with a row prefix
			// are skipped. The rest of the screen still draws during a refresh.
			foreach (IDrawable2D drawobject in drawable2D)
			{
				if (!drawobject.Visible)
					continue;

				var cText = drawobject as Component2DText;
				if (cText != null && (cText.Name.StartsWith("Rank") || cText.Name.StartsWith("Name")
					|| cText.Name.StartsWith("Round") || cText.Name.StartsWith("Score") || cText.Name.StartsWith("Date")))
					continue;
				drawobject.Draw();
			}
			Engine.Instance.SpriteBatch.End();
		}

		void OnlineScoresCountCallback(Response<IntClass> scoreCountResponse)
		{
			if (scoreCountResponse.Success)
			{
				// Score count retrieved
				// Cap to max pages
				currentMaxPages[targetScopeId] = Math.Min((scoreCountResponse.Data.Value - 1) / MAX_SCORES_PER_PAGE + 1, MAX_PAGES);
				txtBtnPage.Text = string.Format("{0}/{1}", targetPageId[targetScopeId], currentMaxPages[targetScopeId]);

				// Clamp to max page - in case we view next mode and page still refers to last mode
				// (if new mode has less max pages)
				targetPageId[targetScopeId] = Math.Min(currentMaxPages[targetScopeId], targetPageId[targetScopeId]);
				currentScopeId = targetScopeId;
				CurrentLevelId = targetLevelId;
				currentTableId = targetTableId;
				// Now that the scope and table match, this second call requests the page of
				// scores.
				RefreshScores();
			}
		}

		void OnlineScoresCallback(Response<LeaderboardScores> scoresResponse)
		{
			if (scoresResponse.Success)
			{
				isRefreshingText = true;

				// Score list retrieved
				IList<Score> scores = scoresResponse.Data.Scores;
				Color tintColor = Color.White;

				int colouredRow = -1;
				long colouredDiff = long.MaxValue;

				txtLoading.Visible = false;

				string currentUserName = GetCurrentPlayerName();
				// All ten rank labels stay visible; only rows within the returned count show name,
				// round, score and date.
				for (int i = 0; i < MAX_SCORES_PER_PAGE; ++i)
				{
					txtRank[i].Visible = true;
					txtName[i].Visible = i < scores.Count;
					txtRound[i].Visible = i < scores.Count;
					txtScore[i].Visible = i < scores.Count;
					txtDate[i].Visible = i < scores.Count;

					if (i < scores.Count)
					{
						txtName[i].Text = TextUtils.GetSupportedString(txtName[i].Font, scores[i].UserName, ' ');
						// The round is read back from the score's free-form data string.
						txtRound[i].Text = scores[i].Data;
						txtScore[i].Text = scores[i].Points.ToString();
						txtDate[i].Text = scores[i].Dated.ToShortDateString();

						if (currentUserName == scores[i].UserName)
						{
							if (LastHighscoreEntry != null)
							{
								// Among the player's rows, the one whose date is closest in ticks
								// to the last saved entry is highlighted. Without a saved entry,
								// the last matching row on the page wins.
								long diff = Math.Abs(LastHighscoreEntry.When - scores[i].Dated.Ticks);
								if (diff < colouredDiff)
								{
									colouredRow = i;
									colouredDiff = diff;
								}
							}
							else
							{
								// No last entry to match - colour the player's row
								colouredRow = i;
							}
						}
					}
					// Ranks continue across pages. Page 3, row 0 shows 21.
					txtRank[i].Text = string.Format("{0}.", (targetPageId[targetScopeId] - 1) * MAX_SCORES_PER_PAGE + i + 1);
					txtRank[i].Tint = tintColor;
					txtName[i].Tint = tintColor;
					txtRound[i].Tint = tintColor;
					txtScore[i].Tint = tintColor;
					txtDate[i].Tint = tintColor;
				}
				if (colouredRow > -1)
				{
					int i = colouredRow;
					tintColor = Color.Orange;
					txtRank[i].Tint = tintColor;
					txtName[i].Tint = tintColor;
					txtRound[i].Tint = tintColor;
					txtScore[i].Tint = tintColor;
					txtDate[i].Tint = tintColor;
				}

				isRefreshingText = false;
			}

			// If any target moved while this request was pending, a new request is sent for the
			// new target. The current values are then recorded so the next answer is compared
			// against them.
			if (targetScopeId != currentScopeId || targetPageId[targetScopeId] != currentPageId || targetLevelId != CurrentLevelId
				 || targetTableId != currentTableId)
			{
				// if scope, page or level was switched during retrieve, refresh
				RefreshScores();
				CurrentLevelId = targetLevelId;
				currentPageId = targetPageId[targetScopeId];
				currentScopeId = targetScopeId;
				currentTableId = targetTableId;
			}
			else
			{
				// Done retrieving scores
				scoreQueryActive = false;
			}
		}

		void MogadeScoreSetCallback(Response<SavedScore> savedScoreResponse)
		{
			if (savedScoreResponse.Success)
			{
				lastHighscoreRanks = savedScoreResponse.Data.Ranks;
				shouldSwitchScope = true;
				// The service's weekly and overall flags decide whether those scopes may be picked
				// for the new score.
				OnRanksUpdated(savedScoreResponse.Data.Highs.Weekly, savedScoreResponse.Data.Highs.Overall);
			}
			else
			{
				lastHighscoreRanks = null;
				if (IsActivated)
				{
					currentScopeId = -1;
					RefreshScores();
				}
			}
		}

		/// <summary>
		/// Converts each rank within 200 into its page, (rank - 1) / 10 + 1, so rank 57 gives page
		/// 6. When switching, the checks run in the order daily, weekly, all-time and a later match
		/// overrides an earlier one. With no rank within 200, the view stays on local.
		/// </summary>
		void OnRanksUpdated(bool weeklyIsHigh, bool overallIsHigh)
		{
			if (shouldSwitchScope)
			{
				targetScopeId = 0;
			}
			// Resets the page of the scope currently chosen; when switching, that is local.
			targetPageId[targetScopeId] = 1;

			if (lastHighscoreRanks.Daily <= 200)
			{
				if (shouldSwitchScope)
				{
					targetScopeId = (int)LeaderboardScope.Daily;
				}
				targetPageId[(int)LeaderboardScope.Daily] = (lastHighscoreRanks.Daily - 1) / MAX_SCORES_PER_PAGE + 1;
			}
			if (lastHighscoreRanks.Weekly <= 200)
			{
				if (shouldSwitchScope)
				{
					if (weeklyIsHigh)
					{
						targetScopeId = (int)LeaderboardScope.Weekly;
					}
				}
				targetPageId[(int)LeaderboardScope.Weekly] = (lastHighscoreRanks.Weekly - 1) / MAX_SCORES_PER_PAGE + 1;
			}
			if (lastHighscoreRanks.Overall <= 200)
			{
				if (shouldSwitchScope)
				{
					if (overallIsHigh)
					{
						targetScopeId = (int)LeaderboardScope.AllTime;
					}
				}
				targetPageId[(int)LeaderboardScope.AllTime] = (lastHighscoreRanks.Overall - 1) / MAX_SCORES_PER_PAGE + 1;
			}

			// An answer that comes while the screen is not shown ends the query; the next
			// activation shows the scope picked here.
			currentScopeId = -1;
			scoreQueryActive = false;
			if (IsActivated)
			{
				RefreshScores();
			}
		}

		void BackClicked(Vector2 pos)
		{
			NavigateBack();
		}

		/// <summary>
		/// Steps back through the table list and wraps from the first table to the last. The id is
		/// decoded back into level and players, so 41 gives level 4 and 1 player.
		/// </summary>
		void LevelClickedLeft(Vector2 pos)
		{
			targetTableId--;
			if (targetTableId < 0)
			{
				targetTableId = tableIds.Length - 1;
			}

			targetLevelId = tableIds[targetTableId] / MAX_SCORES_PER_PAGE;
			NumPlayers = tableIds[targetTableId] % MAX_SCORES_PER_PAGE;
			UpdateLevelName();
			GetRanks(targetLevelId, NumPlayers, false);
		}

		void LevelClickedRight(Vector2 pos)
		{
			targetTableId++;
			if (targetTableId >= tableIds.Length)
			{
				targetTableId = 0;
			}

			targetLevelId = tableIds[targetTableId] / MAX_SCORES_PER_PAGE;
			NumPlayers = tableIds[targetTableId] % MAX_SCORES_PER_PAGE;
			UpdateLevelName();
			GetRanks(targetLevelId, NumPlayers, false);
		}

		void UpdateLevelName()
		{
			// The level list is indexed by level id directly, so level 1 reads entry 1.
			txtBtnLevel.Text = Engine.Instance.Resources.GetString(levels[targetLevelId].LevelName);
		}

		void PageClickedLeft(Vector2 pos)
		{
			// Local scope has only one page, and a single online page cannot be changed.
			if (targetScopeId == 0 || currentMaxPages[targetScopeId] < 2)
			{
				return;
			}

			targetPageId[targetScopeId]--;
			if (targetPageId[targetScopeId] < 1)
			{
				targetPageId[targetScopeId] = currentMaxPages[targetScopeId];
			}
			txtBtnPage.Text = string.Format("{0}/{1}", targetPageId[targetScopeId], currentMaxPages[targetScopeId]);
			// While a query is pending, only the target changes. The pending callback sees the
			// mismatch and refreshes.
			if (!scoreQueryActive)
			{
				RefreshScores();
			}
		}

		void PageClickedRight(Vector2 pos)
		{
			if (targetScopeId == 0 || currentMaxPages[targetScopeId] < 2)
			{
				return;
			}

			targetPageId[targetScopeId]++;
			if (targetPageId[targetScopeId] > currentMaxPages[targetScopeId])
			{
				targetPageId[targetScopeId] = 1;
			}
			txtBtnPage.Text = string.Format("{0}/{1}", targetPageId[targetScopeId], currentMaxPages[targetScopeId]);
			if (!scoreQueryActive)
			{
				RefreshScores();
			}
		}

		void ScopeClickedLeft(Vector2 pos)
		{
			targetScopeId--;
			// Cycles through the scopes from local to all-time and wraps at each end.
			if (targetScopeId < (int)LeaderboardScope.Local)
			{
				targetScopeId = (int)LeaderboardScope.AllTime;
			}
			txtBtnScope.Text = Engine.Instance.Resources.GetString("HighScoresScope" + ((targetScopeId == 0) ? "Local" : ((LeaderboardScope)targetScopeId).ToString()));
			if (!scoreQueryActive)
			{
				RefreshScores();
			}
		}

		void ScopeClickedRight(Vector2 pos)
		{
			targetScopeId++;
			if (targetScopeId > (int)LeaderboardScope.AllTime)
			{
				targetScopeId = (int)LeaderboardScope.Local;
			}
			txtBtnScope.Text = Engine.Instance.Resources.GetString("HighScoresScope" + ((targetScopeId == 0) ? "Local" : ((LeaderboardScope)targetScopeId).ToString()));
			if (!scoreQueryActive)
			{
				RefreshScores();
			}
		}

		public override void Update()
		{
			base.Update();

			// The overlay behind a selector is brighter (80) while one of its arrows is the
			// current clickable, and 40 otherwise.
			btnLevel.Alpha = (byte)((CurrentClickable == levelLeft || CurrentClickable == levelRight) ? 80 : 40);
			btnScope.Alpha = (byte)((CurrentClickable == scopeLeft || CurrentClickable == scopeRight) ? 80 : 40);
			btnPage.Alpha = (byte)((CurrentClickable == pageLeft || CurrentClickable == pageRight) ? 80 : 40);

			// A query pending for more than 10 units of TimeTotal is dropped. The screen shows the
			// local table, with a -1 current scope so a later online view starts with a count
			// request.
			if (scoreQueryActive && Engine.Instance.TimeTotal - scoreQueryStartTime > 10)
			{
				targetScopeId = 0;
				currentScopeId = -1;
				currentPageId = 1;
				RefreshScores();
			}

			// The connection status is advanced each frame while this screen updates.
			ConnectionStatus.Update(Engine.Instance.TimeDelta);

			if (Input.ButtonJustDownMapped(Input.ButtonID.Cancel))
			{
				NavigateBack();
			}
		}

		private string TruncateName(string name)
		{
			// Names are cut to their first 50 characters before they are stored locally or online.
			if (name.Length > 50)
				return name.Substring(0, 50);
			return name;
		}
	}
	/// <summary>
	/// Groups one player's HUD parts and the values last shown for them; the type has no behaviour
	/// of its own.
	/// </summary>
	public class HudPlayerElements
	{
		public Player Player;

		public LevelBarSprite HealthBar;
		public LevelBarSprite AmmoBar;
		public Color PlayerColor;

		public Component2DText BonusMsg;
		public Vector3 bonusPos;
		public Vector2 BonusMsgBaseSize;
		public Vector2 BonusMsgBaseScale;

		public Component2DText KillsMsg;
		public Vector2 KillsMsgBaseSize;
		public Vector2 KillsMsgBaseScale;

		public Component2DText ScoreMsg;
		internal float scoreStringWidth;

		internal int lastScore = int.MinValue;
		internal int lastBombs = 10;
		internal int lastAmmo = 100;
		internal int lastWeaponId = -1;
		internal double weaponChangeTime;
	}
}
