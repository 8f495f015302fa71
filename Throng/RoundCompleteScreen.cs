/*
 * Shows the results table after a deathmatch round and offers the next round or a rematch, plus an
 * exit to level selection. Initialize builds the layout once, with one row of icon and three stat
 * texts per configured player. OnActivate gathers living and dead players from the LevelScreen,
 * ranks them with one of the two comparers at the end of the file, and writes each player's values
 * into the row matching their rank. OnNextSelected resets stats and the level when a match is
 * over, then starts a round on the PlayingScreen. Audio is paused while the screen is active and
 * resumed when it leaves.
 */
using Arands.GameState;
using Arands.Core;
using Arands.Util;
using Microsoft.Xna.Framework;
using System.Collections.Generic;


namespace Throng
{

	public class RoundCompleteScreen:MenuScreen
	{
		/// <summary>
		/// Count of finished rounds in the current series, only read and reset here: OnActivate
		/// compares it with TotalRounds to tell a mid-series round from the last one, and
		/// OnNextSelected sets it back to 0 when they are equal.
		/// </summary>
		public int RoundsComplete;
		public int TotalRounds;
			
		public RoundCompleteScreen ()
		{
			// The player has to pick an item, because backing out of this screen is disabled.
			this.CanNavigateBack = false;
		}
		protected override void OnActivate ()
		{
			base.OnActivate ();
			Engine.Instance.Audio.Pause(false);
			
			// The layout is built lazily on the first activation, after base.OnActivate has run.
			if (!IsInitialized)
				Initialize ();

			// The label of item 0 depends on whether the series goes on. When the match is over,
			// the selection moves to item 1, Exit To Menu, and the menu state machine is set to
			// that same id.
			switch (GameSettings.Instance.DeathMatchScenario) {
			case DeathMatchScenarioType.Rounds:
				if (RoundsComplete < TotalRounds) {
					nextMessage.Text = "Next Round";
				} else {
					nextMessage.Text = "Rematch";
					SelectedId = 1;
					StateMachine.SetState (SelectedId);					
				}
				break;
			case DeathMatchScenarioType.KillLimit:
				nextMessage.Text = "Rematch";
				SelectedId = 1;
				StateMachine.SetState (SelectedId);					
				break;
			case DeathMatchScenarioType.TimeLimit:
				nextMessage.Text = "Rematch";
				SelectedId = 1;
				StateMachine.SetState (SelectedId);					
				break;
			}	
				
									
			// Living and dead players are merged, skipping any dead player already in the live
			// list, so each player appears once.
			LevelScreen screen = Engine.Instance.GameScreens.GetScreen<LevelScreen> ();
			List<Player> players = new List<Player> (screen.Players);
			foreach (Player p in screen.DeadPlayers) {
				if (!players.Contains (p))
					players.Add (p);
			}

			// Rounds series rank by round wins, while kill-limit and time-limit matches rank by
			// kill score.
			if (GameSettings.Instance.DeathMatchScenario == DeathMatchScenarioType.Rounds)
				players.Sort (new DeathMatchRoundsComparer ());
			else
				players.Sort (new DeathMatchKillsComparer ());

			// Row i gets the i-th ranked player, so rows show placement rather than a fixed
			// player. Each icon is reloaded from CharacterId, e.g. CharacterId 0 loads
			// Players/playerImage1.
			for (int i = 0; i < players.Count; i++) {
				Player player = players[i];
				string image = "Players/playerImage" + (player.CharacterId + 1).ToString ();
				if (GameSettings.Instance.DeathMatchScenario == DeathMatchScenarioType.Rounds)
					PlayerItems [i].Kills.Text = player.Stats.RoundWins.ToString ();
				else
					PlayerItems [i].Kills.Text = player.Stats.KillScore.ToString ();
				PlayerItems [i].Icon.Texture = Engine.Instance.Content.LoadTextureStream (image);
				PlayerItems [i].Accuracy.Text = string.Format("{0}%",player.Stats.GetAccuracy ().ToString ());
				PlayerItems [i].Damage.Text = ((int)player.Stats.AllWeapons.DamageDone).ToString ();
						
			}
			

		}

		Component2DSprite background;
		/// <summary>
		/// Kept so OnActivate can relabel the first item as Next Round or Rematch.
		/// </summary>
		Component2DText nextMessage;

		protected override void OnDeactivate ()
		{
			base.OnDeactivate ();
			// Resumes the audio paused in OnActivate.
			Engine.Instance.Audio.Resume();
		}
		public override void Initialize ()
		{
			PassDraw = true;
			PassUpdate = false;
			
			TotalRounds = GameSettings.Instance.Status.DeathMatchRounds;
			
			// Screen
			OverlayImageSettings bgSettings = new OverlayImageSettings ();
			bgSettings.TextureName = "UI/menu_results";
			bgSettings.Size = new Vector2(0.9f,0.9f);
			background = (Component2DSprite)bgSettings.CreateComponent (this);
			AddComponent (background);
			
			OverlayTextSettings optionNavSettings = new OverlayTextSettings ();
			optionNavSettings.Text = "[A] Select";
			optionNavSettings.Position = new Vector2 (0.2069f, 0.38f);
			optionNavSettings.Size = new Vector2 (0.1903f, 0.0417f);
			optionNavSettings.FontScreenHeight = new Vector2 (0.041f);
			optionNavSettings.FontName = "UI\\ScottsFont";
			optionNavSettings.AlignH = HorizontalAlignment.Right;
			Component2DText gameplayPromptText = (Component2DText)optionNavSettings.CreateComponent (this);
			AddComponent (gameplayPromptText);

			optionNavSettings = new OverlayTextSettings ();
			optionNavSettings.Text = "[Y] Stats";
			optionNavSettings.Position = new Vector2 (-0.4f, 0.38f);
			optionNavSettings.Size = new Vector2 (0.2f, 0.045f);
			optionNavSettings.FontScreenHeight = new Vector2 (0.041f);
			optionNavSettings.FontName = "UI\\ScottsFont";
			optionNavSettings.AlignH = HorizontalAlignment.Left;
			Component2DText gameplayPrompt = (Component2DText)optionNavSettings.CreateComponent (this);
			AddComponent (gameplayPrompt);
			
			OverlayTextSettings textSettings = new OverlayTextSettings ();
			textSettings.ClassName = "Arands.Core.AnimatedText";
			textSettings.Position = new Vector2 (-0.2f, 0.24f);
			textSettings.Size = new Vector2 (0.4f, 0.06f);
			textSettings.FontScreenHeight = new Vector2 (0.06f);
			textSettings.FontName = "UI\\ScottsFont";
			textSettings.Text = "Next Round";

			nextMessage = (Component2DText)textSettings.CreateComponent (this);
			// Items are added in order, so this one is id 0 and the exit item is id 1, the id that
			// OnActivate selects when the match is over.
			MenuScreen.Item item = new MenuScreen.Item ();
			item.TextObj = nextMessage;
			item.OnItemSelected = OnNextSelected;
			Items.Add (item);
			
			textSettings = new OverlayTextSettings ();
			textSettings.ClassName = "Arands.Core.AnimatedText";
			textSettings.Position = new Vector2 (-0.2f, 0.32f);
			textSettings.Size = new Vector2 (0.4f, 0.06f);
			textSettings.FontScreenHeight = new Vector2 (0.06f);
			textSettings.FontName = "UI\\ScottsFont";
			textSettings.Text = "Exit To Menu";

			item = new MenuScreen.Item ();
			item.TextObj = (Component2DText)textSettings.CreateComponent (this);
			// Settings are applied and saved first. The fade screen then removes the level and
			// opens the LevelSelectDM screen at the fade's midpoint, with no screen or action set
			// for its end.
			item.OnItemSelected = (itm) => {
				MainMenuScreen.ApplyPlayerSettings (false);
				MainMenuScreen.SaveStatus ();
				FadeScreen screen = Engine.Instance.GameScreens.GetScreen<FadeScreen> ();
				screen.ScreenToFadeTo = null;
				screen.ActionToRunAtEnd = null;
				screen.ActionToRunAtMiddle = () => {
					Engine.Instance.GameScreens.GetScreen<LevelScreen>().RemoveLevel();
					Engine.Instance.GameScreens.GetScreen<GameScreen>("LevelSelectDM").Activate();
				};
				screen.Activate ();
				Deactivate (TransitionTime);
					
			};
			Items.Add (item);
			// Column headers sit at y -0.177, and the first row starts at textTop = -0.137, with
			// each row moving down by playerItemSize 0.1. The three stat columns sit at x -0.25,
			// about -0.028 and about 0.194.
			float startPosition = -0.177f;
			float textSize = 0.04f;
			float playerPosition = -0.25f;
			float playerHGap = 0.22222f;
			float playerItemSize = 0.1f;
			float textTop = startPosition + textSize;
			float playerIconLeft = -0.39f;


			textSettings = new OverlayTextSettings ();
			textSettings.Position = new Vector2 (playerPosition, startPosition);
			textSettings.FontScreenHeight = new Vector2 (textSize);
			textSettings.FontName = "UI\\ScottsFont";
			if (GameSettings.Instance.DeathMatchScenario == DeathMatchScenarioType.Rounds)
				textSettings.Text = "Rounds";
			else
				textSettings.Text = "Frags";
			textSettings.Tint = Color.Gold;
			
			AddComponent (textSettings.CreateComponent (this));
			
			textSettings = new OverlayTextSettings ();
			textSettings.Position = new Vector2 (playerPosition + playerHGap, startPosition);
			textSettings.FontScreenHeight = new Vector2 (textSize);
			textSettings.FontName = "UI\\ScottsFont";
			textSettings.Text = "Accuracy";
			textSettings.Tint = Color.Gold;
			
			AddComponent (textSettings.CreateComponent (this));
			
			textSettings = new OverlayTextSettings ();
			textSettings.Position = new Vector2 (playerPosition + playerHGap * 2, startPosition);
			textSettings.FontScreenHeight = new Vector2 (textSize);
			textSettings.FontName = "UI\\ScottsFont";
			textSettings.Text = "Damage";
			textSettings.Tint = Color.Gold;
			
			AddComponent (textSettings.CreateComponent (this));

			float textY = textTop;
			float kY = 0.02f;
			// One row is built per configured player, and OnActivate indexes rows by rank, so it
			// needs at least as many rows as ranked players.
			int numPlayers = GameSettings.Instance.Players.Count;

			for (int i = 0; i < numPlayers; i++) {
				PlayerRoundItems row = new PlayerRoundItems ();
				PlayerItems.Add (row);
				OverlayImageSettings iconSettings = new OverlayImageSettings ();
			
				iconSettings.TextureName = "Players/playerImage" + (i + 1).ToString ();
				iconSettings.Size = new Vector2 (playerItemSize, playerItemSize);
				iconSettings.Position = new Vector2 (playerIconLeft, textY);
				iconSettings.Pivot = Vector2.Zero;
				row.Icon = (Component2DSprite)iconSettings.CreateComponent (this);
				AddComponent (row.Icon);

				textSettings = new OverlayTextSettings ();
				// Stat texts sit kY = 0.02 lower than the row's icon position.
				textSettings.Position = new Vector2 (playerPosition, textY + kY);
				textSettings.FontScreenHeight = new Vector2 (textSize);
				textSettings.FontName = "UI\\ScottsFont";
				textSettings.Text = "99";

				row.Kills = (Component2DText)textSettings.CreateComponent (this);
				AddComponent (row.Kills);
				
				textSettings = new OverlayTextSettings ();
				textSettings.Position = new Vector2 (playerPosition + playerHGap, textY + kY);
				textSettings.FontScreenHeight = new Vector2 (textSize);
				textSettings.FontName = "UI\\ScottsFont";
				textSettings.Text = "99%";
				row.Accuracy = (Component2DText)textSettings.CreateComponent (this);
				AddComponent (row.Accuracy);
				
				textSettings = new OverlayTextSettings ();
				textSettings.Position = new Vector2 (playerPosition + playerHGap * 2, textY + kY);
				textSettings.FontScreenHeight = new Vector2 (textSize);
				textSettings.FontName = "UI\\ScottsFont";
				textSettings.Text = "9999";
				row.Damage = (Component2DText)textSettings.CreateComponent (this);
				AddComponent (row.Damage);
				
				
				textY += playerItemSize;
			}
		
			base.Initialize ();
		}

		private class PlayerRoundItems {
			public Component2DSprite Icon;
			public Component2DText Kills;
			public Component2DText Accuracy;
			public Component2DText Damage;
		}
		
		#region Select Actions
		
		/// <summary>
		/// Result rows from top to bottom; after sorting, the index equals the player's rank.
		/// </summary>
		private List<PlayerRoundItems> PlayerItems = new List<PlayerRoundItems>();

		/// <summary>
		/// Handler for item 0. In a Rounds series that has reached TotalRounds, the level, round
		/// counter and player stats are reset and settings are saved; mid-series nothing is reset.
		/// Kill-limit and time-limit matches always reset. In every case the next round starts and
		/// this screen leaves.
		/// </summary>
		public void OnNextSelected (MenuScreen.Item itm)
		{
			switch (GameSettings.Instance.DeathMatchScenario) {
			case DeathMatchScenarioType.Rounds:
				if (RoundsComplete == TotalRounds) {
					RoundsComplete = 0;
					Engine.Instance.GameScreens.GetScreen<PlayingScreen>().ResetLevel();
					Engine.Instance.GameScreens.GetScreen<PlayingScreen>().RoundCounter = 0;
					MainMenuScreen.ApplyPlayerSettings (false);
					MainMenuScreen.SaveStatus ();
					ResetPlayerLevelStats ();					
				}
				break;
			case DeathMatchScenarioType.KillLimit:
				Engine.Instance.GameScreens.GetScreen<PlayingScreen>().ResetLevel();
				MainMenuScreen.ApplyPlayerSettings (false);
				MainMenuScreen.SaveStatus ();
				ResetPlayerLevelStats ();					
				break;
			case DeathMatchScenarioType.TimeLimit:
				Engine.Instance.GameScreens.GetScreen<PlayingScreen>().ResetLevel();
				MainMenuScreen.ApplyPlayerSettings (false);
				MainMenuScreen.SaveStatus ();
				ResetPlayerLevelStats ();					
				break;
			}
			
			
			Engine.Instance.GameScreens.GetScreen<PlayingScreen>().StartRound();
			this.Deactivate (TransitionTime);
		}
		#endregion

	
		/// <summary>
		/// Both living and dead players on the PlayingScreen are cleared, so players who died last
		/// round also start from zero.
		/// </summary>
		private void ResetPlayerLevelStats ()
		{
			PlayingScreen screen = Engine.Instance.GameScreens.GetScreen<PlayingScreen> ();
			foreach (Player player in screen.Players) {
				player.Stats.Reset ();
			}
			foreach (Player player in screen.DeadPlayers) {
				player.Stats.Reset ();
			}
			
		}
		
		public override void Update ()
		{
			base.Update ();
		

			// Start opens the stats screen after base.Update has run.
			if (Input.ButtonJustDownMapped (Input.ButtonID.Start)) {
				Engine.Instance.GameScreens.GetScreen<StatsScreen> ().Activate();
			}
		}
	}

	/// <summary>
	/// Orders players best first: more round wins come earlier, equal wins go to more damage done,
	/// and full ties compare equal. Example: 2 wins against 1 gives -1, so the 2-win player goes
	/// first; with equal wins, 50 damage against 80 gives 1, so the 80-damage player goes first.
	/// List.Sort is not stable, so fully tied players may appear in either order.
	/// </summary>
	public class DeathMatchRoundsComparer : IComparer<Player>
	{
		int IComparer<Player>.Compare (Player p1, Player p2)
		{
			int wins1 = p1.Stats.RoundWins;
			int wins2 = p2.Stats.RoundWins;
			if (wins1 < wins2)
				return 1;
			if (wins1 > wins2)
				return -1;
			if (p1.Stats.AllWeapons.DamageDone < p2.Stats.AllWeapons.DamageDone)
				return 1;
			if (p1.Stats.AllWeapons.DamageDone > p2.Stats.AllWeapons.DamageDone)
				return -1;
			return 0;
		}
	}

	/// <summary>
	/// Same ordering as DeathMatchRoundsComparer, but ranked on KillScore, which is read as a long.
	/// </summary>
	public class DeathMatchKillsComparer : IComparer<Player>
	{
		int IComparer<Player>.Compare (Player p1, Player p2)
		{
			long kills1 = p1.Stats.KillScore;
			long kills2 = p2.Stats.KillScore;
			if (kills1 < kills2)
				return 1;
			if (kills1 > kills2)
				return -1;
			if (p1.Stats.AllWeapons.DamageDone < p2.Stats.AllWeapons.DamageDone)
				return 1;
			if (p1.Stats.AllWeapons.DamageDone > p2.Stats.AllWeapons.DamageDone)
				return -1;
			return 0;
		}
	}
}
