/*
 * Extras menu built from the "Screens/MainMenuExtras" settings file. Initialize binds each button
 * to a handler, looking up the generic MenuItemN name first and falling back to a named button, so
 * either layout works. The Downloads and Review buttons are wired only when present. The handlers
 * open other screens, launch the marketplace review task or navigate back. The mapped Cancel
 * button also navigates back.
 */
using System;
using Microsoft.Xna.Framework;
using Arands.GameState;
using Arands.Core;
using Microsoft.Phone.Tasks;
namespace Throng
{
	public class MainMenuExtrasScreen : MenuScreen
	{
		public MainMenuExtrasScreen()
		{
			PassDraw = false;
			PassUpdate = false;
			minAspectRatio = 1.6666666f;
		}
		
		public override void Initialize()
		{			
			ObjectSettingsFile = "Screens/MainMenuExtras";		
			base.Initialize();
						
			ClickableAnimatedText btn = Get<ClickableAnimatedText>("MenuItem0");
			// The layout must contain one of the two names; otherwise btn stays null and the next
			// line throws NullReferenceException.
			if (btn == null)
				btn = Get<ClickableAnimatedText>("BtnHighscores");
			btn.AnimationEnabled = false;
			btn.ClickedAction = HighscoresSelected;
			
			btn = Get<ClickableAnimatedText>("MenuItem1");
			if (btn == null)
				btn = Get<ClickableAnimatedText>("BtnStats");
			btn.AnimationEnabled = false;
			btn.ClickedAction = StatsSelected;
						
			btn = Get<ClickableAnimatedText>("MenuItem2");
			if (btn == null)
				btn = Get<ClickableAnimatedText>("BtnStory");
			btn.AnimationEnabled = false;
			btn.ClickedAction = StorySelected;

			btn = Get<ClickableAnimatedText>("MenuItem3");
			if (btn == null)
				btn = Get<ClickableAnimatedText>("BtnHelp");
			btn.AnimationEnabled = false;
			btn.ClickedAction =  HelpSelected;

			btn = Get<ClickableAnimatedText>("MenuItem4");
			if (btn == null)
				btn = Get<ClickableAnimatedText>("BtnCredits");
			btn.AnimationEnabled = false;
			btn.ClickedAction = CreditsSelected;

			// This button is optional, so a missing entry is skipped rather than dereferenced.
			btn = Get<ClickableAnimatedText>("BtnDownloads");
			if (btn != null)
			{
				btn.AnimationEnabled = false;
				btn.ClickedAction = DownloadsSelected;
			}

			btn = Get<ClickableAnimatedText>("BtnReview");
			if (btn != null)
			{
				btn.AnimationEnabled = false;
				btn.ClickedAction = ReviewSelected;
			}
			
			btn = Get<ClickableAnimatedText>("MenuItem5");
			if (btn == null)
				btn = Get<ClickableAnimatedText>("BtnBack");
			btn.AnimationEnabled = false;			
			btn.ClickedAction = BackSelected;

			Component2DText versionText = Get<Component2DText>("VersionText");
			// The version label is hidden but still filled in below.
			versionText.Visible = false;
			
			string fullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
			string version = fullName.Split('=')[1];
			string number = version.Split(',')[0];
			Version v = new Version(number);
			
			versionText.Text = string.Format("v{0}.{1}.{2}", v.Major, v.Minor, v.Revision);
		}
		
		protected override void OnActivate()
		{
			base.OnActivate();
			
			// Song 0 is started only when it isn't already playing, so returning to this menu
			// doesn't restart it.
			if(!Engine.Instance.Audio.IsSongPlaying(0))
				Engine.Instance.Audio.PlaySong(0, 0.5f);
			
		}
		
		private void StatsSelected(Vector2 pos)
		{
			OnlineScores.LogStat(OnlineScores.CustomStat.StatsViewed);
			Engine.Instance.GameScreens.GetScreen<StatsScreen>().Activate();
		}
		
		private void HighscoresSelected(Vector2 pos)
		{
			HighscoreScreen screen = Engine.Instance.GameScreens.GetScreen<HighscoreScreen>();
			OnlineScores.LogStat(OnlineScores.CustomStat.HighscoresViewed);
			ConnectionStatus.RefreshStatus();
			// Ranks are requested for the current campaign level id and the current player count.
			screen.GetRanks(GameSettings.Instance.CurrentLevelId, GameSettings.Instance.Players.Count, true);
			
			screen.Activate();
		}

		private void DownloadsSelected(Vector2 pos)
		{
		}
		
		private void ReviewSelected(Vector2 pos)
		{
			var marketplaceReviewTask = new MarketplaceReviewTask();

			marketplaceReviewTask.Show();
		}
					
		private void HelpSelected(Vector2 pos)
		{
			Engine.Instance.GameScreens.GetScreen<HelpScreenWp7>().Activate();
		}
		
		private void CreditsSelected(Vector2 pos)
		{
			// A new credits screen is created and registered under "Credits" on every selection,
			// before it is activated.
			CreditsScreen credits = new CreditsScreen();
			Engine.Instance.GameScreens.Add("Credits", credits);
			credits.Activate();
		}

		private void BackSelected(Vector2 pos)
		{
			NavigateBack();
		}
		
		private void StorySelected(Vector2 pos)
		{
			// Opens the story screen registered as "StoryStart1" and switches to song 4.
			Engine.Instance.GameScreens.GetScreen<StoryScreen> ("StoryStart1").Activate();
			Engine.Instance.Audio.PlaySong(4, 0.5f);
		}
		
		public override void Update()
		{
			base.Update();
			
			// The mapped Cancel button acts as back, the same as the Back item.
			if(Input.ButtonJustDownMapped(Input.ButtonID.Cancel))
			{
				NavigateBack();
			}
		}
		
	
	}
}
