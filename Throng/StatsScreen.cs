/*
 * Shows statistics for one player, broken down by weapon, taken either from the live stats of the
 * current level or from totals saved in a player profile. Initialize loads the layout from a
 * settings file and looks up each text component by name. OnActivate picks the source: with a
 * LevelScreen present it merges living and dead players and chooses the one on the controller last
 * used, otherwise it reads profile 0. UpdateStatsItems writes the general fields and picks a
 * WeaponStats for UpdateWeaponItems to format, and cycling the weapon selector repeats that step.
 * Coop and deathmatch share the fields but swap labels and some values.
 */
using System;
using Arands.GameState;
using Arands.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;


namespace Throng
{
	public class StatsScreen:GameScreen
	{
		public StatsScreen () : base()
		{
			PassDraw = true;
			PassUpdate = false;
			minAspectRatio = 5.0f / 3.0f;
		}

		
		Component2DText txtTitle;
		Component2DText txtPickups;
		Component2DText txtGamesPlayed;
		Component2DText txtDevastations;
		Component2DText txtRoundWins;
		Component2DText txtMaxCombo;
		Component2DText txtDamageTaken;
		Component2DText txtFaveWeapon;
		Component2DText txtShotsFired;
		Component2DText txtAccuracy;
		Component2DText txtDamageDone;
		Component2DText txtKillsMinor;
		Component2DText txtKillsMajor;
		Component2DText txtWeaponTime;
		
		Component2DText txtWeaponTimeLabel;
		Component2DText txtKillRate;
		Component2DText txtKillsMinorLabel;
		Component2DText txtKillsMajorLabel;
		Component2DText txtRoundsLabel;
		Component2DText txtGamesPlayedLabel;
		
		Component2DText txtWeapon;

		public override void Initialize ()
		{
			// The lookups below run after base.Initialize and find components by the names used in
			// this settings file.
			ObjectSettingsFile = "Screens/StatsScreen";
			base.Initialize ();
			
			// Index 0 is the all-weapons entry and 1 to 5 are single weapons. Entry n matches
			// Weapons[n - 1], and the selector wraps modulo 6 over these six names.
			weaponNames = new string[6];
			weaponNames [0] = Engine.Instance.Resources.GetString ("WeaponNameAllWeapons");
			weaponNames [1] = Engine.Instance.Resources.GetString ("WeaponNamePistol");
			weaponNames [2] = Engine.Instance.Resources.GetString ("WeaponNameShotGun");
			weaponNames [3] = Engine.Instance.Resources.GetString ("WeaponNameTripleShot");
			weaponNames [4] = Engine.Instance.Resources.GetString ("WeaponNameBomb");
			weaponNames [5] = Engine.Instance.Resources.GetString ("WeaponNameMissile");
			
			txtWeapon = Get<Component2DText> ("OptionWeapon");
			// The weapon text must be a ClickableAnimatedText for this cast to succeed.
			ClickableAnimatedText clickWeapon = (ClickableAnimatedText)txtWeapon;
			clickWeapon.ClickedAction = WeaponChanged;
			clickWeapon.ExtraClickBorder = 10;
			clickWeapon.AnimationEnabled = false;
			ClickableAnimatedText lblBack = Get<ClickableAnimatedText> ("BackText");
			lblBack.ClickedAction = BackClicked;
			lblBack.ExtraClickBorder = 10;
			lblBack.AnimationEnabled = false;

			
			txtTitle = Get<Component2DText> ("Title");	
			txtPickups = Get<Component2DText> ("Pickups");	
			txtGamesPlayed = Get<Component2DText> ("GamesPlayed");	
			txtGamesPlayedLabel = Get<Component2DText> ("lblGamesPlayed");	
			txtDevastations = Get<Component2DText> ("Devastations");	
			txtRoundWins = Get<Component2DText> ("RoundWins");	
			txtRoundsLabel = Get<Component2DText> ("lblRoundWins");	
			txtMaxCombo = Get<Component2DText> ("MaxCombo");	
			txtDamageTaken = Get<Component2DText> ("DamageTaken");	
			txtFaveWeapon = Get<Component2DText> ("FaveWeapon");	
			txtShotsFired = Get<Component2DText> ("ShotsFired");
			txtAccuracy = Get<Component2DText> ("Accuracy");	
			txtDamageDone = Get<Component2DText> ("DamageDone");	
			txtKillsMinor = Get<Component2DText> ("KillsMinor");
			txtKillsMajor = Get<Component2DText> ("KillsMajor");	
			txtKillsMinorLabel = Get<Component2DText> ("lblKillsMinor");
			txtKillsMajorLabel = Get<Component2DText> ("lblKillsMajor");	
			txtWeaponTime = Get<Component2DText> ("WeaponTime");
			txtWeaponTimeLabel = Get<Component2DText> ("lblWeaponTime");	
			txtKillRate = Get<Component2DText> ("KillRate");	
			
		}




		/// <summary>
		/// These are set only while the screen is active and OnDeactivate clears both. players
		/// stays null when there is no level, which makes UpdateStatsItems read profiles instead.
		/// </summary>
		LevelScreen level;
		System.Collections.Generic.List<Player> players;
		
		protected override void OnDeactivate ()
		{
			level = null;
			players = null;
			base.OnDeactivate ();
		}
		
		private int currentProfile;
		private int currentWeapon;
		private string[] weaponNames;
		protected override void OnActivate ()
		{
			base.OnActivate ();
			currentProfile = -1;
			level = Engine.Instance.GameScreens.GetScreen<LevelScreen> ();
			if (level != null) {
				txtTitle.Text = Engine.Instance.Resources.GetString ("StatsTitleLevel");
				txtGamesPlayedLabel.Text = Engine.Instance.Resources.GetString ("StatsScore");
				players = new System.Collections.Generic.List<Player> (level.Players);
				foreach (Player p in level.DeadPlayers) {
					if (!players.Contains (p))
						players.Add (p);
				}
				// Picks the player whose ControllerIndex equals the last input's player id,
				// falling back to the first player when none matches.
				for (int i=0; i<players.Count; ++i) {
					if (Input.lastPlayerId == players [i].ControllerIndex) {
						currentProfile = i;
						break;
					}
				}
				if (currentProfile < 0) {
					currentProfile = 0;
				}
			} else {
				txtTitle.Text = Engine.Instance.Resources.GetString ("StatsTitle");
				txtGamesPlayedLabel.Text = Engine.Instance.Resources.GetString ("StatsGamesPlayed");
				players = null;
				currentProfile = 0;
			}
			
			
			// Any mode other than DeathMatch counts as coop.
			if (
			                                              GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
				modeIsCoop = false;
			else
				modeIsCoop = true;
				
			currentWeapon = 0;
			txtWeapon.Text = GetWeaponName (currentWeapon);
			
			// Update the labels.
			UpdateStatsItems ();
		}
		
		/// <summary>
		/// Steps the index by one and wraps it into 0 to 5: going back from 0 gives (-1 + 6) % 6 =
		/// 5, and going forward from 5 gives (6 + 6) % 6 = 0.
		/// </summary>
		private void WeaponChanged(bool increment) {
			currentWeapon += increment ? 1 : -1;
			currentWeapon = (currentWeapon + 6) % 6;
			txtWeapon.Text = GetWeaponName (currentWeapon);
			UpdateStatsItems ();
		}
		
		/// <summary>
		/// A click always moves forward.
		/// </summary>
		private void WeaponChanged(Vector2 pos) {
			WeaponChanged (true);
		}
		
		private string GetWeaponName(int weaponId) {
			return weaponNames [weaponId];			
		}
		
		private bool modeIsCoop = true;
		
		private void BackClicked (Vector2 pos)
		{
			NavigateBack ();
		}
		
		/// <summary>
		/// In each branch the weapon entry is the all-weapons total when the selector is at 0 or
		/// past the end of the weapon list, otherwise it is Weapons[currentWeapon - 1]. The time
		/// label switches between play time and weapon time to match.
		/// </summary>
		private void UpdateStatsItems ()
		{
			WeaponStats st = null;
			if (players != null) {
				PlayerLevelStatistics pls = players [currentProfile].Stats;
				// In a level this field shows the total score, matching the label set in
				// OnActivate.
				txtGamesPlayed.Text = pls.GetTotalScore ().ToString ();
				txtPickups.Text = string.Format ("{0}", pls.Pickups);
				txtDevastations.Text = string.Format ("{0}", pls.Devastations);
				if (modeIsCoop == true)
					txtRoundWins.Text = string.Format ("{0}", pls.MaxCoopRound);
				else
					txtRoundWins.Text = string.Format ("{0}", pls.RoundWins);
				txtMaxCombo.Text = string.Format ("{0}", pls.MaxCombo);
				txtDamageTaken.Text = string.Format ("{0}", (int)pls.DamageTaken);
				txtFaveWeapon.Text = GetFaveWeapon (pls);
				if (currentWeapon == 0 || currentWeapon > pls.Weapons.Count) {
					st = pls.AllWeapons;
					txtWeaponTimeLabel.Text = Engine.Instance.Resources.GetString ("StatsPlayTime");
				} else {
					st = pls.Weapons [currentWeapon - 1];
					txtWeaponTimeLabel.Text = Engine.Instance.Resources.GetString ("StatsWeaponTime");
				}
			} else {
				PlayerProfile profile = GameSettings.Instance.Status.Profiles [currentProfile];
				if (modeIsCoop == true) {
					txtGamesPlayed.Text = string.Format ("{0}", profile.CoopStats.GamesPlayed);
					txtPickups.Text = string.Format ("{0}", profile.CoopStats.Pickups);
					txtDevastations.Text = string.Format ("{0}", profile.CoopStats.Devastations);
					txtRoundWins.Text = string.Format ("{0}", profile.GetMaxCoopRound ());
					txtMaxCombo.Text = string.Format ("{0}", profile.CoopStats.MaxCombo);
					txtDamageTaken.Text = string.Format ("{0}", (int)profile.CoopStats.DamageTaken);
					txtFaveWeapon.Text = GetFaveWeapon (profile.CoopStats);
					if (currentWeapon == 0 || currentWeapon > profile.CoopStats.Weapons.Count) {
						st = profile.CoopStats.AllWeapons;
						txtWeaponTimeLabel.Text = Engine.Instance.Resources.GetString ("StatsPlayTime");
					} else {
						st = profile.CoopStats.Weapons [currentWeapon - 1];
						txtWeaponTimeLabel.Text = Engine.Instance.Resources.GetString ("StatsWeaponTime");
					}
				} else {
					txtGamesPlayed.Text = string.Format ("{0}", profile.DMStats.GamesPlayed);
					txtPickups.Text = string.Format ("{0}", profile.DMStats.Pickups);
					// In deathmatch the devastations field shows deaths.
					txtDevastations.Text = string.Format ("{0}", profile.DMStats.Deaths);
					txtRoundWins.Text = string.Format ("{0}", profile.DMStats.RoundWins);
					txtMaxCombo.Text = string.Format ("{0}", profile.DMStats.MaxCombo);
					txtDamageTaken.Text = string.Format ("{0}", (int)profile.DMStats.DamageTaken);
					txtFaveWeapon.Text = GetFaveWeapon (profile.DMStats);
					if (currentWeapon == 0 || currentWeapon > profile.DMStats.Weapons.Count) {
						st = profile.DMStats.AllWeapons;
						txtWeaponTimeLabel.Text = Engine.Instance.Resources.GetString ("StatsPlayTime");
					} else {
						st = profile.DMStats.Weapons [currentWeapon - 1];
						txtWeaponTimeLabel.Text = Engine.Instance.Resources.GetString ("StatsWeaponTime");
					}
				}
			}

			// Labels follow the mode alone, whichever source filled the values.
			if (modeIsCoop == true) {
				txtKillsMajorLabel.Text = Engine.Instance.Resources.GetString ("StatsShipKills");
				txtKillsMinorLabel.Text = Engine.Instance.Resources.GetString ("StatsMinionKills");
				txtRoundsLabel.Text = Engine.Instance.Resources.GetString ("StatsHighestRound");
			} else {
				txtKillsMajorLabel.Text = Engine.Instance.Resources.GetString ("StatsKills");
				txtKillsMinorLabel.Text = Engine.Instance.Resources.GetString ("StatsSelfKills");
				txtRoundsLabel.Text = Engine.Instance.Resources.GetString ("StatsRoundWins");
			}
			
			UpdateWeaponItems (st);
		}

		private string GetFaveWeapon (PlayerLevelStatistics pls)
		{
			double faveTime = double.MinValue;
			int wpn = -1;
			// Only weapons with positive time count, and if none qualifies then wpn stays -1,
			// which names all weapons.
			for (int i=0; i<pls.Weapons.Count; ++i) {
				WeaponStats st = pls.Weapons [i];
				if (st.TotalTime > 0 && st.TotalTime > faveTime) {
					wpn = i;
					faveTime = st.TotalTime;
				}
			}
			return GetWeaponName (wpn + 1);
		}

		private void UpdateWeaponItems (WeaponStats ws)
		{
			// TotalTime is truncated to whole seconds and split, so 3725 s gives 62 minutes and 1
			// hour, shown as 01:02:05.
			long lSecs = (long)ws.TotalTime;
			long lMins = lSecs / 60;
			long lHours = lMins / 60;
			txtWeaponTime.Text = string.Format ("{0:D2}:{1:D2}:{2:D2}", lHours, lMins % 60, lSecs % 60);
			
			txtShotsFired.Text = string.Format ("{0}", ws.BulletsFired);
			// Zero hits shows 0 without dividing; 3 hits from 12 shots shows 25.0%.
			txtAccuracy.Text = string.Format ("{0:F1}%", 
		                                  ws.Hits == 0 ? 0f : 100f * (float)ws.Hits / (float)ws.BulletsFired);
			txtDamageDone.Text = string.Format ("{0}", (int)ws.DamageDone);
			
			txtKillsMajor.Text = string.Format ("{0}", ws.KillsMajor);
			
			// Major plus minor kills per minute of TotalTime, shown as 0 when no time has passed:
			// 20 kills over 600 s gives 2.0/min.
			txtKillRate.Text = string.Format ("{0:F1}/min", ws.TotalTime == 0 ? 0 : (60.0 * (double)(ws.KillsMajor + ws.KillsMinor) / ws.TotalTime));
			// In deathmatch the minor-kills field shows self kills.
			if (modeIsCoop == true)
				txtKillsMinor.Text = string.Format ("{0}", ws.KillsMinor);
			else
				txtKillsMinor.Text = string.Format ("{0}", ws.SelfKills);

		}

		public override void Update ()
		{
			
			// Normal menu support:
			if (Input.ButtonJustDownMapped (Input.ButtonID.Cancel)) {
				NavigateBack ();
			}
			
			base.Update ();
		}
		
		/// <summary>
		/// Only a choice of button index 1 resets the profile; a dismissed box with no value, or
		/// any other button, does nothing.
		/// </summary>
		private void OnResetProfileMessageBox (IAsyncResult asyncResult)
		{
			int? choice = Guide.EndShowMessageBox (asyncResult);
			if (choice.HasValue && choice.Value == 1) {
				ResetSelectedProfile ();
			}
		}
		
		/// <summary>
		/// Replaces the profile at currentProfile with a new one, keeping only its name, then
		/// refreshes the fields.
		/// </summary>
		private void ResetSelectedProfile ()
		{
			PlayerProfile profile = GameSettings.Instance.Status.Profiles [currentProfile];
			string name = profile.Name;
			GameSettings.Instance.Status.Profiles [currentProfile] = new PlayerProfile ();
			GameSettings.Instance.Status.Profiles [currentProfile].Name = name;
			UpdateStatsItems ();
		}

		/// <summary>
		/// Plays the back sound before leaving, for Cancel, the Back click and any other caller.
		/// </summary>
		public override void NavigateBack ()
		{
			Engine.Instance.Audio.Play ("menu_back");
			base.NavigateBack ();
		}

	}
}
